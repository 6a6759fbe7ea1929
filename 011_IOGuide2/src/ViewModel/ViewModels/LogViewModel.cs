/*
 * Log pane that shows LogService's shared log list through a filtered collection view, with
 * per-level counts and show/hide toggles. The three Enable flags live in the settings object, so
 * setting one writes it there and refilters the view; a settings-update message re-reads them and
 * refilters as well. Each change to the log collection re-announces the three counts, which are
 * recounted on every read. Commands clear the log, open a stack trace window for a log and open
 * the log folder.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using IOGuide2.Commands;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Messages;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace IOGuide2.ViewModel.ViewModels
{
    public class LogViewModel : ToolViewModelBase
    {
        #region Fields
        private readonly ISettingsService _settingsService;

        private SolmetorLog _selectedLog;
        #endregion

        #region Properties
        /// <summary>
        /// Null in design mode, where the constructor does not keep the service.
        /// </summary>
        public Settings Settings => _settingsService?.Settings;

        /// <summary>
        /// Each count scans the whole log list on every read; OnCollectionChanged raises their
        /// change notifications.
        /// </summary>
        public int InfoLogCount => GetLogCount(MessageLevel.Info);

        public int WarnLogCount => GetLogCount(MessageLevel.Warning);

        public int ErrorLogCount => GetLogCount(MessageLevel.Error);

        public bool EnableInfoLog
        {
            get { return Settings.EnableInfoLog; }
            set
            {
                Settings.EnableInfoLog = value;
                // Refresh reruns the filter over every log so the new flag takes effect at once;
                // rows already in the view are not re-filtered without it.
                LogCollectionViewSource.View.Refresh();
            }
        }

        public bool EnableErrorLog
        {
            get { return Settings.EnableErrorLog; }
            set
            {
                Settings.EnableErrorLog = value;
                LogCollectionViewSource.View.Refresh();
            }
        }

        public bool EnableWarnLog
        {
            get { return Settings.EnableWarnLog; }
            set
            {
                Settings.EnableWarnLog = value;
                LogCollectionViewSource.View.Refresh();
            }
        }

        public SolmetorLog SelectedLog
        {
            get { return _selectedLog; }
            set => Set(ref _selectedLog, value);
        }
        #endregion

        #region CollectionViewSource
        public CollectionViewSource LogCollectionViewSource { get; }
        #endregion

        #region Commands
        public ICommand ClearCommand { get; }

        public ICommand StackTraceCommand { get; }

        public GestureCommand OpenLogFolderCommand { get; }
        #endregion

        #region Constructors
        public LogViewModel(ISettingsService settingsService)
            : base("LogPane", LanguageManager.This.UI["View.Log.Title"], "LogIcon", "Log")
        {
            // In the designer the service is left unset, so Settings stays null there.
            if (!IsInDesignModeStatic)
            {
                _settingsService = settingsService;
            }

            Messenger.Default.Register<SettingsUpdateMessage>(this, OnSettingsUpdateReceived);
            // Counts depend on this subscription: every add, remove or clear of the shared list
            // re-announces them.
            LogService.This.Logs.CollectionChanged += OnCollectionChanged;
            LogCollectionViewSource = new CollectionViewSource
            {
                Source = LogService.This.Logs,
            };
            // Every item in the source passes through LogCollectionViewSourceFilter before it is
            // shown.
            LogCollectionViewSource.Filter += LogCollectionViewSourceFilter;
            ClearCommand = new RelayCommand(OnClearExecuted);
            // Whether the command is enabled depends on SelectedLog, while the handler acts on the
            // command parameter.
            StackTraceCommand = new RelayCommand(OnStackTraceExecuted, CanExecuteStackTrace);
            OpenLogFolderCommand = new GestureCommand("View.Log.ToolBar.OpenLogFolder", OnOpenLogFolderExecuted)
            { 
                Icon = AppManager.This.GetImageResource("OpenLogFolderIcon"),
            };
        }

        
        #endregion

        #region Event Handlers
        /// <summary>
        /// FilterEventArgs.Accepted starts as true, so non-log items and logs with any other level
        /// stay visible; only the three known levels follow their toggles.
        /// </summary>
        private void LogCollectionViewSourceFilter(object sender, FilterEventArgs e)
        {
            if (e.Item is SolmetorLog log)
            {
                switch (log.Level)
                {
                    case MessageLevel.Info:
                        e.Accepted = EnableInfoLog;
                        break;

                    case MessageLevel.Warning:
                        e.Accepted = EnableWarnLog;
                        break;

                    case MessageLevel.Error:
                        e.Accepted = EnableErrorLog;
                        break;
                }
            }
        }
        #endregion

        #region Methods
        private int GetLogCount(MessageLevel messageLevel)
        {
            // For logs Info, Error, Info, this gives 2 for Info, 1 for Error and 0 for Warning.
            return LogService.This.Logs.Where(x => x.Level == messageLevel).Count();
        }
        #endregion

        #region Command Handlers
        private void OnClearExecuted(object obj)
        {
            LogService.This.Clear();
        }

        private void OnStackTraceExecuted(object obj)
        {
            if (obj is SolmetorLog log)
            {
                // A parameter that is not a log is ignored.
                AppManager.This.OpenStackTraceWindow(log);
            }
        }

        private void OnOpenLogFolderExecuted(object obj)
        {
            AppManager.This.OpenFolder(PathUtility.LogDirectory, true);
        }
        #endregion

        #region  Helpers
        private bool CanExecuteStackTrace()
        {
            // Enabled only when a log is selected and its stack trace is non-empty.
            return !string.IsNullOrEmpty(SelectedLog?.StackTrace);
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The counts are computed properties, so bindings learn of new values only through
            // these notifications.
            RaisePropertyChanged(nameof(InfoLogCount));
            RaisePropertyChanged(nameof(WarnLogCount));
            RaisePropertyChanged(nameof(ErrorLogCount));
        }

        private void OnSettingsUpdateReceived(SettingsUpdateMessage message)
        {
            // Settings may have been changed elsewhere, so the bound toggles re-read their values
            // and the view refilters with them.
            RaisePropertyChanged(nameof(EnableInfoLog));
            RaisePropertyChanged(nameof(EnableWarnLog));
            RaisePropertyChanged(nameof(EnableErrorLog));
            LogCollectionViewSource.View.Refresh();
        }
        #endregion
    }
}
