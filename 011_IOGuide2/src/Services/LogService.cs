/*
 * Keeps the program's message log as a singleton. Entries from the AddLog methods go into a capped
 * SolmetorLogCollection for the log pane, and each addition is also written through log4net to a
 * file that rolls by date. The constructor reads the cap from the settings service when a service
 * locator is set, else from a new Settings, and follows later SettingsUpdateMessage broadcasts.
 * Load deletes old files and needs the settings service; without it, the resulting exception is
 * itself logged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Messages;
using IOGuide2.Models;
using IOGuide2.Utilities;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace IOGuide2.Services
{
    /// <summary>
    /// Message log of the program: the list the log pane shows (at most Settings.LogDisplayLimit entries)
    /// and a daily file in <see cref="PathUtility.LogDirectory"/>.
    /// </summary>
    public class LogService : SingletonBase<LogService>, ILogService, ILoadableManager
    {
        /// <summary>
        /// Used both in the rolled file names and in the cleanup pattern, which keeps the two in
        /// step.
        /// </summary>
        public const string LOG_FILE_EXTENSION = ".log";

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(LogService));

        private readonly ISettingsService _settingsService;

        public SolmetorLogCollection Logs { get; }

        private LogService()
        {
            // Without a location provider, _settingsService stays null.
            if (ServiceLocator.IsLocationProviderSet)
            {
                _settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
            }

            // Either null in the chain falls back to the default limit of a new Settings.
            Logs = new SolmetorLogCollection(_settingsService?.Settings?.LogDisplayLimit ?? new Settings().LogDisplayLimit);
            Logs.CollectionChanged += OnLogsChanged;
            // Lowers or raises the cap whenever settings are saved.
            Messenger.Default.Register<SettingsUpdateMessage>(this, x => Logs.MaxCount = x.Settings.LogDisplayLimit);

            // With StaticLogFileName false and date rolling, the file name is "IOGuide2" plus the
            // date pattern, "IOGuide2_yyyyMMdd.log". The layout is only the message, because
            // OnLogsChanged formats the whole line.
            var appender = new RollingFileAppender
            {
                File = Path.Combine(PathUtility.LogDirectory, "IOGuide2"),
                AppendToFile = true,
                StaticLogFileName = false,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                DatePattern = "_yyyyMMdd'" + LOG_FILE_EXTENSION + "'",
                Layout = new PatternLayout("%message%newline"),
            };
            // log4net applies appender properties only after ActivateOptions.
            appender.ActivateOptions();
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(LogService).Assembly);
            hierarchy.Root.AddAppender(appender);
            // log4net treats an unconfigured repository as disabled and drops every event.
            hierarchy.Configured = true;
        }

        /// <summary>
        /// Deletes the log files older than Settings.LogFileRetentionDays.
        /// </summary>
        public void Load()
        {
            try
            {
                // With 30 retention days, a file last written 31 days ago is deleted. Only .log
                // files directly in the folder are checked.
                var limit = DateTime.Now.AddDays(-_settingsService.Settings.LogFileRetentionDays);
                foreach (var file in new DirectoryInfo(PathUtility.LogDirectory).GetFiles("*" + LOG_FILE_EXTENSION))
                {
                    if (file.LastWriteTime < limit)
                    {
                        file.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing folder or a locked file stops the sweep; the failure is logged, not
                // thrown.
                AddLogWithException(AppCode.LogFileCleanupFailed, ex);
            }
        }

        public void AddLog(Enum code, params object[] args) => Logs.Add(code, args);

        public void AddLog(Exception exception, bool displayMessage = true)
        {
            Logs.Add(exception);

            if (displayMessage)
            {
                MessageBoxUtility.Show(exception);
            }
        }

        public void AddLogWithException(Enum code, Exception exception, params object[] args) => Logs.Add(code, exception, args);

        public void AddLogWithMessageBox(Enum code, params object[] args)
        {
            AddLog(code, args);
            MessageBoxUtility.Show(code, MessageBoxButton.OK, args);
        }

        /// <summary>
        /// Logs an exception thrown while a binding writes its source; the message is the validation error.
        /// </summary>
        public object UpdateSourceExceptionHandler(object sender, Exception exception, bool displayMessage)
        {
            AddLog(exception, displayMessage);
            return SolmetorLogCollection.GetExceptionMessage(exception);
        }

        public void Clear() => Logs.Clear();

        public MessageLevel GetLevel(Enum code) => SolmetorLogCollection.GetLevel(code);

        public string GetSource(Enum code) => SolmetorLogCollection.GetSource(code);

        public string GetMessage(Enum code, params object[] args) => SolmetorLogCollection.GetMessage(code, args);

        private void OnLogsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions reach the file; trimming to the cap or Clear leaves it as is.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (SolmetorLog log in e.NewItems)
                {
                    // One tab-separated line per entry, with the stack trace on the following
                    // lines when there is one.
                    s_logger.Info($"{log.DateTime:yyyy-MM-dd HH:mm:ss.fff}\t{log.Level}\t{log.Source}\t{log.InnerMessage}"
                        + (log.StackTrace is null ? string.Empty : Environment.NewLine + log.StackTrace));
                }
            }
        }
    }
}
