/*
 * Drives the window for one temperature-controller channel. It holds the channel's parameter tree
 * and log and exposes commands to read, write, lock, run PID, auto-tune, and load or save
 * parameter files, each gated by lock-protected state flags. Device traffic goes through the
 * component's command providers and the static read and write helpers on the component type. The
 * device channel is switched before each channel is touched and switched back afterwards. Two
 * background loops poll status, one for monitoring and one for auto-tuning. InitializeAsync starts
 * the view and CleanUpAsync cancels everything at the end.
 */
using CommunityToolkit.Mvvm.Input;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using IOGuide2.Services;
using IOGuide2.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static IOGuide2.AutoUpdater.Common.Utilities.DirectoryUtility;
using static IOGuide2.Core.Utilities.PathUtility;
using static IOGuide2.Utilities.JsonParserUtility;
using static IOGuide2.Utilities.MessageBoxUtility;
using Comm = IOGuide2.Core.Models.TempControllerComponent;

namespace IOGuide2.ViewModel.ViewModels
{
    using TempControllerCode = IOGuide2.Core.Models.TempControllerComponentCode;

    [ManualHyperlink("ko-KR", "온도 제어기 컴포넌트")]
    [ManualHyperlink("en-US", "Temp-Controller Component")]
    public class TempControllerComponentViewModel : ComponentViewModel<Core.Models.TempControllerComponent>
    {
        /// <summary>
        /// Dialog filters in "description|pattern" form; a .tca file holds every channel and a .tcs
        /// file holds one channel.
        /// </summary>
        private static readonly string AllChannelsFileFilter = "Temp-Controller All Channels File (*.tca)|*.tca";
        private static readonly string SingleChannelFileFilter = "Temp-Controller Single Channel File (*.tcs)|*.tcs";
        /// <summary>
        /// The first entry accepts both extensions and is followed by the two single filters, so
        /// the open dialog starts out showing either file type.
        /// </summary>
        private static readonly string AllFileFilter = $"Supported Files (*.tca, *.tcs)|*.tca;*.tcs|{AllChannelsFileFilter}|{SingleChannelFileFilter}";
        /// <summary>
        /// Guards the state flags and the monitoring and auto-tuning token source and task fields.
        /// Monitor locks are reentrant, so helpers that already hold this lock can still call the
        /// flag setters, which take it again.
        /// </summary>
        private  readonly object _lockObject = new object();
        /// <summary>
        /// Delay in milliseconds between status reads in MonitoringAsync.
        /// </summary>
        private const int MonitoringInterval = 200;
        /// <summary>
        /// Delay in milliseconds before each status read in AutoTuningAsync, so tuning progress is
        /// checked about once a second.
        /// </summary>
        private const int AutoTuningMonitoringInterval = 1000;
        /// <summary>
        /// Compared against the lowercased extension in OpenFile and SaveFile, so these constants
        /// must stay lowercase.
        /// </summary>
        private const string AllChannelsFileExtension = ".tca";
        private const string SingleChannelFileExtension = ".tcs";
        private readonly ISettingsService _settingsService;
        private bool _isLocked;

        private bool _isPIDRunning;
        private bool _isAutoTuning;

        private bool _isMonitoring;
        /// <summary>
        /// Starts true. The bulk all-channel actions clear it for their whole run, which disables
        /// every command and makes CanClose return false.
        /// </summary>
        private bool _isEditable = true;
        private bool _isCommunicating;

        /// <summary>
        /// Assigned together with _monitoringCts under the lock in StartMonitoring, and cleared by
        /// MonitoringAsync itself when its loop ends.
        /// </summary>
        private Task _monitoringTask;

        /// <summary>
        /// Assigned together with _autoTuningCts under the lock in RunAutoTuning, and cleared by
        /// AutoTuningAsync when it ends.
        /// </summary>
        private Task _autoTuningTask;

        private CancellationTokenSource _monitoringCts;
        private CancellationTokenSource _autoTuningCts;

        /// <summary>
        /// View-lifetime token used by every device call and by both polling loops; CleanUpAsync
        /// cancels and then disposes it.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        private object _selectedValue;

        private string _loadingMessage;

        private string _pidControlHeader;
        
        private string _autoTuningMessage;

        /// <summary>
        /// Every temperature-controller component in all of the NA's IO expansion slots, sorted by
        /// calculated channel. This order is also the element order of .tca files and the order in
        /// which bulk actions visit channels.
        /// </summary>
        private readonly Core.Models.TempControllerComponent[] _allComponents;

        public SolmetorLogCollection LogCollection { get; }

        /// <summary>
        /// The channel this view believes is selected on the device. It is null while a switch is
        /// in progress or after a switch failed, and either case makes ActionAsync switch back to
        /// this view's channel.
        /// </summary>
        public int? ActiveChannel { get; private set; }

        public CancellationToken CancellationToken => _cts.Token;

        /// <summary>
        /// Width and Height are stored in application settings, so the size is shared by every
        /// instance of this view and survives restarts.
        /// </summary>
        public override double Width
        {
            get => Settings.Default.TempControllerComponentViewWidth;
            set => Settings.Default.TempControllerComponentViewWidth = value;
        }

        public override double Height
        {
            get => Settings.Default.TempControllerComponentViewHeight;
            set => Settings.Default.TempControllerComponentViewHeight = value;
        }

        public ParameterTreeModel TreeModel { get; }

        public object SelectedValue
        {
            get => _selectedValue;
            set
            {
                // SelectedParam is derived from SelectedValue, so its change is raised only when
                // Set reports that the value actually changed.
                if (Set(ref _selectedValue, value))
                {
                    RaisePropertyChanged(nameof(SelectedParam));
                }
            }
        }

        public string LoadingMessage
        {
            get => _loadingMessage;
            set => Set(ref _loadingMessage, value);
        }

        public string PIDControlHeader
        {
            get => _pidControlHeader;
            set => Set(ref _pidControlHeader, value);
        }

        public string AutoTuningMessage
        {
            get => _autoTuningMessage;
            set => Set(ref _autoTuningMessage, value);
        }

        /// <summary>
        /// Null whenever the selected tree item is not a parameter.
        /// </summary>
        public Common.SolmetorParam.IParam SelectedParam => SelectedValue as Common.SolmetorParam.IParam;

        #region         Create Commands

        /// <summary>
        /// Each command pairs an action with a CanExecute check; NotifyCanExecuteChangedAllCommands
        /// re-queries all of them whenever a state flag changes.
        /// </summary>
        public RelayCommand<string> OpenRecentCommand { get; }

        public RelayCommand OpenAllChannelsCommand { get; }

        public RelayCommand SaveAllChannelsCommand { get; }

        public AsyncRelayCommand SaveAllOnlineValuesCommand { get; }

        public RelayCommand OpenSingleChannelCommand { get; }

        public RelayCommand SaveSingleChannelCommand { get; }

        public RelayCommand ResetToDefaultCommand { get; }

        public RelayCommand StartMonitoringCommand { get; }

        public AsyncRelayCommand StopMonitoringCommand { get; }

        public AsyncRelayCommand LockParameterCommand { get; }

        public AsyncRelayCommand UnlockParameterCommand { get; }

        public AsyncRelayCommand ReadAllCommand { get; }

        public AsyncRelayCommand WriteAllCommand { get; }

        public AsyncRelayCommand WriteAllChannelsCommand { get; }

        public AsyncRelayCommand OverwriteAllChannelsCommand { get; }

        public AsyncRelayCommand PullOnlineValuesCommand { get; }

        public RelayCommand<bool?> RunAutoTuningCommand { get; }

        public AsyncRelayCommand StopAutoTuningCommand { get; }

        public AsyncRelayCommand RunPIDCommand { get; }

        public AsyncRelayCommand StopPIDCommand { get; }

        public AsyncRelayCommand SavePIDCommand { get; }

        public RelayCommand CopyCommand { get; }

        public RelayCommand PasteCommand { get; }

        #endregion

        #region         Create IsProperties
        /// <summary>
        /// The compare-and-set happens under _lockObject. Only a real change queues, through
        /// DispatcherUtility.BeginInvoke, the property notification and a CanExecute refresh of
        /// every command. That work runs after the lock is released, so setting the flag from a
        /// background task, as the monitoring and auto-tuning loops do, never raises events while
        /// the lock is held. The other state flags below follow the same pattern.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                lock (_lockObject)
                {
                    return _isEditable;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isEditable != value)
                    {
                        _isEditable = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsEditable));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }

        /// <summary>
        /// True from StartMonitoring until the finally block of MonitoringAsync;
        /// StopMonitoringAsync reads it to decide whether there is a loop to cancel.
        /// </summary>
        public bool IsMonitoring
        {
            get
            {
                lock (_lockObject)
                {
                    return _isMonitoring;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isMonitoring != value)
                    {
                        _isMonitoring = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsMonitoring));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }

        /// <summary>
        /// True from RunAutoTuning until the finally block of AutoTuningAsync. While set, it blocks
        /// a second tuning run and enables the stop command.
        /// </summary>
        public bool IsAutoTuning
        {
            get
            {
                lock (_lockObject)
                {
                    return _isAutoTuning;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isAutoTuning != value)
                    {
                        _isAutoTuning = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsAutoTuning));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }

        /// <summary>
        /// Mirrors the device's parameter lock: ApplyLocking sets it when ParameterLockParam's raw
        /// value is 1. While it is true, single-channel writes, bulk channel writes, and running or
        /// stopping auto-tuning are all refused.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                lock (_lockObject)
                {
                    return _isLocked;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isLocked != value)
                    {
                        _isLocked = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsLocked));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }

        /// <summary>
        /// Set by ApplyPIDRunning from PIDStatusParam's raw value. It chooses between the Run and
        /// Stop PID commands and is the value that SavePIDAsync stores.
        /// </summary>
        public bool IsPIDRunning
        {
            get
            {
                lock (_lockObject)
                {
                    return _isPIDRunning;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isPIDRunning != value)
                    {
                        _isPIDRunning = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsPIDRunning));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }

        /// <summary>
        /// Held true while a single-channel device action runs, so no other guarded device command
        /// can start. CanClose also refuses while it is set.
        /// </summary>
        public bool IsCommunicating
        {
            get
            {
                lock (_lockObject)
                {
                    return _isCommunicating;
                }
            }
            set
            {
                bool modified = false;
                lock (_lockObject)
                {
                    if (_isCommunicating != value)
                    {
                        _isCommunicating = value;
                        modified = true;
                    }
                }

                if (modified)
                {
                    DispatcherUtility.BeginInvoke(() =>
                    {
                        RaisePropertyChanged(nameof(IsCommunicating));
                        NotifyCanExecuteChangedAllCommands();
                    });
                }
            }
        }
        #endregion

        #region         Constructor Functions

        /// <summary>
        /// Builds the parameter tree and the log for the given component and gathers every
        /// temperature-controller channel of the same NA. It then sets the initial PID header and
        /// wires each command to its action and CanExecute check. No device I/O happens here;
        /// InitializeAsync performs the first reads.
        /// </summary>
        public TempControllerComponentViewModel(
            ISettingsService settingsService,
            Comm component) : base(component, "TemperatureIcon")
        {
            _settingsService = settingsService;

            Title = $"{Component.DisplayName} - {Component.IO.DisplayName}";

            TreeModel = new ParameterTreeModel(component);

            // The log is sized from the LogDisplayLimit setting.
            LogCollection = new SolmetorLogCollection(_settingsService.Settings.LogDisplayLimit);

            MinWidth = 730;
            MinHeight = 600;

            // Sorting by CalculatedTempControllerChannel fixes the index that matches .tca array
            // elements to channels. For example, the file's element 0 always populates the
            // lowest-numbered channel.
            _allComponents = Component.NA.IOExpansionSlot
                .SelectMany(x => x.Components)
                .OfType<Comm>()
                .OrderBy(x => x.CalculatedTempControllerChannel)
                .ToArray();

            ApplyPIDControlHeader();

            // The open-recent check ignores the path argument and uses the same guard as the other
            // open commands.
            OpenRecentCommand = new RelayCommand<string>(
                OnOpenRecentExecuted,
                filePath => CanExecuteOpen());
            OpenAllChannelsCommand = new RelayCommand(
                OnOpenAllChannelsExecuted,
                CanExecuteOpen);
            SaveAllChannelsCommand = new RelayCommand(
                OnSaveAllChannelsExecuted,
                CanExecuteSave);

            OpenSingleChannelCommand = new RelayCommand(
                OnOpenSingleChannelExecuted,
                CanExecuteOpen);
            SaveSingleChannelCommand = new RelayCommand(
                OnSaveSingleChannelExecuted,
                CanExecuteSave);

            SaveAllOnlineValuesCommand = new AsyncRelayCommand(
                OnSaveAllOnlineValuesExecutedAsync,
                CanExecuteSaveOnlineValues);

            ResetToDefaultCommand = new RelayCommand(
                ResetToDefault,
                CanResetToDefault);

            LockParameterCommand = new AsyncRelayCommand(
                LockParameterAsync,
                CanExecuteLock);
            UnlockParameterCommand = new AsyncRelayCommand(
                UnlockParameterAsync,
                CanExecuteUnlock);

            StartMonitoringCommand = new RelayCommand(
                StartMonitoring,
                CanExecuteStartMonitoring);
            StopMonitoringCommand = new AsyncRelayCommand(
                StopMonitoringAsync,
                CanExecuteStopMonitoring);

            // Pulling online values for this channel shares the ReadAll guard.
            PullOnlineValuesCommand = new AsyncRelayCommand(
                PullOnlineValuesAsync,
                CanExecuteReadAll);

            RunAutoTuningCommand = new RelayCommand<bool?>(
                RunAutoTuning,
                CanExecuteRunAutoTuning);

            StopAutoTuningCommand = new AsyncRelayCommand(
                OnStopAutoTuningExecutedAsync,
                CanExecuteStopAutoTuning);

            RunPIDCommand = new AsyncRelayCommand(
                RunPIDAsync,
                CanExecuteRunPID);

            StopPIDCommand = new AsyncRelayCommand(
                StopPIDAsync,
                CanExecuteStopPID);

            SavePIDCommand = new AsyncRelayCommand(
                SavePIDAsync,
                CanExecuteSavePID);

            ReadAllCommand = new AsyncRelayCommand(
                ReadAllAsync,
                CanExecuteReadAll);

            WriteAllCommand = new AsyncRelayCommand(
                WriteAllAsync,
                CanExecuteWriteAll);

            WriteAllChannelsCommand = new AsyncRelayCommand(
                OnWriteAllChannelsExecutedAsync,
                    CanExecuteWriteAllChannels);

            OverwriteAllChannelsCommand = new AsyncRelayCommand(
                OnOverwriteAllChannelsExecutedAsync,
                    CanExecuteWriteAllChannels);

            // Copy has no CanExecute check, so it stays enabled even while other actions are
            // running.
            CopyCommand = new RelayCommand(
                OnCopyExecuted);
            PasteCommand = new RelayCommand(
                OnPasteExecuted,
                CanExecutePaste);
        }

        /// <summary>
        /// Rebuilds the header text from the online enum values of PIDStatusParam and
        /// PIDStatusEEPROMParam. Call it after those values are read, as UpdatePIDRunStateAsync
        /// does.
        /// </summary>
        private void ApplyPIDControlHeader()
        {
            PIDControlHeader = SingletonBase<LanguageManager>.This.UI.Format(
                "Component.TempController.Text.PIDControlHeader",
                Component.PIDStatusParam.OnlineEnumValue,
                Component.PIDStatusEEPROMParam.OnlineEnumValue);
        }

        /// <summary>
        /// A raw value of 1 means running; any other value clears the flag.
        /// </summary>
        private void ApplyPIDRunning()
        {
            lock (_lockObject)
            {
                IsPIDRunning = Component.PIDStatusParam.OnlineRawValue == 1;
            }
        }

        /// <summary>
        /// A raw value of 1 means locked; any other value clears IsLocked.
        /// </summary>
        private void ApplyLocking()
        {
            lock (_lockObject)
            {
                IsLocked = Component.ParameterLockParam.OnlineRawValue == 1;
            }
        }

        /// <summary>
        /// Clears ActiveChannel before switching and sets it only after the switch returns. If
        /// component.ActivateChannel throws, ActiveChannel stays null, and ActionAsync detects the
        /// mismatch and switches back.
        /// </summary>
        private async Task ActivateChannel(Core.Models.TempControllerComponent component, CancellationToken cancellationToken)
        {
            ActiveChannel = null;
            await component.ActivateChannel(cancellationToken);
            ActiveChannel = component.CalculatedTempControllerChannel;
        }

        #endregion

        #region         Override Functions
        /// <summary>
        /// Order matters here. The providers get the error handler first so that read failures are
        /// logged and shown, and the channel is activated before any read. Monitoring starts next,
        /// then all parameters are read. Last, TuningControlParam is read; if the device reports 1,
        /// auto-tuning resumes with isAlreadyRunning true, which skips the setup writes and only
        /// follows the tuning already in progress.
        /// </summary>
        public override async Task InitializeAsync()
        {
            Component.CommandProviders.ForEach(x => x.ExceptionHandler = ExceptionHandler);

            await ActivateChannel(Component, CancellationToken);
            
            StartMonitoring();

            await ReadAllAsync();

            await Comm.ReadParameterAsync(Component.TuningControlParam, CancellationToken);
            if (Component.TuningControlParam.OnlineRawValue == 1)
            {
                RunAutoTuning(true);
            }
        }

        /// <summary>
        /// Detaches the error handler, then cancels the view token, which also stops both loops
        /// through their linked tokens. It waits for monitoring to end before disposing the source;
        /// the auto-tuning task is not awaited here.
        /// </summary>
        public override async Task CleanUpAsync()
        {
            Component.CommandProviders.ForEach(x => x.ExceptionHandler = null);
            
            _cts.Cancel();
            await StopMonitoringAsync();
            
            _cts.Dispose();
        }

        /// <summary>
        /// The guard check and the IsCommunicating set happen in one lock, so two commands racing
        /// from different threads cannot both start. Cached values are marked offline first, then
        /// the PID and lock state are refreshed. This makes IsLocked and IsPIDRunning current
        /// before the providers read the remaining parameters.
        /// </summary>
        private async Task ReadAllAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteReadAll())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                Component.SetOffline();
                await UpdatePIDRunStateAsync();
                await UpdateParameterLockStateAsync();

                foreach (var commandProvider in Component.CommandProviders)
                {
                    // With throwException true, the first failing provider ends the loop, the
                    // remaining providers are skipped, and the error reaches ExceptionHandler
                    // once.
                    await commandProvider.ReadAsync(CancellationToken, throwException: true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    // Cleared in the finally block, so a failed read still re-enables the
                    // commands.
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Uses the same guard-then-flag pattern as ReadAllAsync but is refused while parameters
        /// are locked. It writes only this view's channel.
        /// </summary>
        private async Task WriteAllAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteWriteAll())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.WriteAllParameterAsync(CancellationToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }
        #endregion

        #region         File Functions

        /// <summary>
        /// Chooses the loader from the lowercased extension, so "A.TCA" loads as all channels. On
        /// success the path goes to the top of the recent list, and a log entry and message box
        /// confirm the load. An OperationCanceledException, thrown when the user declines a
        /// channel-count mismatch, ends quietly with nothing logged. Any other failure removes the
        /// path from the recent list and is reported as FileOpenFailed.
        /// </summary>
        private void OpenFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                using (FileStream fileStream = File.OpenRead(filePath))
                using (StreamReader streamReader = new StreamReader(fileStream))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    switch (Path.GetExtension(filePath).ToLower())
                    {
                        case AllChannelsFileExtension:
                            PopulateAllChannels(jsonTextReader);
                            break;

                        case SingleChannelFileExtension:
                            PopulateSingleChannel(jsonTextReader);
                            break;

                        default:
                            // An unknown extension is caught below like any other failure, so the
                            // path is also dropped from the recent files.
                            throw new SolmetorException(TempControllerCode.NotSupportedExtension, Path.GetExtension(filePath).ToLower());
                    }

                    SingletonBase<SolutionManager>.This.RecentTempControllerFiles.Insert(0, new RecentFile(filePath));

                    AddLogWithMessageBox(TempControllerCode.FileOpened, filePath);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    SingletonBase<SolutionManager>.This.RecentTempControllerFiles.Remove(filePath);
                }

                var criticalException = new SolmetorException(ex, TempControllerCode.FileOpenFailed, filePath);
                ExceptionHandler(criticalException);
            }
        }

        /// <summary>
        /// Serializes before touching the disk, so an unsupported extension fails before any
        /// directory or file is created. The target directory is created if needed, any existing
        /// file is overwritten, and the path moves to the top of the recent list. Failures are
        /// wrapped as FileSaveFailed and shown here rather than rethrown, so callers such as the
        /// action in SaveAllOnlineValuesAsync never see them.
        /// </summary>
        private void SaveFile(string savePath)
        {
            if (string.IsNullOrWhiteSpace(savePath))
            {
                return;
            }

            try
            {
                string json;

                switch (Path.GetExtension(savePath).ToLower())
                {
                    case AllChannelsFileExtension:
                        json = SerializeAllChannels();
                        break;

                    case SingleChannelFileExtension:
                        json = SerializeSingleChannel();
                        break;

                    default:
                        throw new SolmetorException(TempControllerCode.NotSupportedExtension, Path.GetExtension(savePath).ToLower());
                }

                EnsureFileDirectoryExists(savePath);
                File.WriteAllText(savePath, json);

                SingletonBase<SolutionManager>.This.RecentTempControllerFiles.Insert(0, new RecentFile(savePath));

                AddLogWithMessageBox(TempControllerCode.FileSaved, savePath);
            }
            catch (Exception ex)
            {
                var criticalException = new SolmetorException(ex, TempControllerCode.FileSaveFailed, savePath);
                ExceptionHandler(criticalException);
            }
        }

        /// <summary>
        /// Loads the whole .tca array, then fills channels by index. When the counts differ the
        /// user is asked first; declining throws OperationCanceledException, which OpenFile ends
        /// quietly. Accepting populates only the overlap. With 8 channels and a 6-element file,
        /// indices 0 to 5 are filled and the last two channels keep their values. With 8 channels
        /// and 10 elements, the extra 2 elements are ignored.
        /// </summary>
        private void PopulateAllChannels(JsonTextReader jsonTextReader)
        {
            var jArray = JArray.Load(jsonTextReader);

            if (_allComponents.Length != jArray.Count &&
                !ConfirmChannelsMismatch())
            {
                throw new OperationCanceledException();
            }

            int populateCount = Math.Min(_allComponents.Length, jArray.Count);

            for (int i = 0; i < populateCount; i++)
            {
                // Each element gets its own reader, so PopulateObject consumes only that channel's
                // object.
                using (var jsonReader = jArray[i].CreateReader())
                {
                    JsonParserUtility.PopulateObject(_allComponents[i], jsonReader);
                }
            }
        }

        /// <summary>
        /// Fills only this view's component from the single .tcs object; other channels are left
        /// untouched.
        /// </summary>
        private void PopulateSingleChannel(JsonTextReader jsonTextReader)
        {
            JsonParserUtility.PopulateObject(Component, jsonTextReader);
        }

        /// <summary>
        /// Writes every channel in sorted order as one JSON array, which is the shape
        /// PopulateAllChannels reads back.
        /// </summary>
        private string SerializeAllChannels()
        {
            return JsonConvert.SerializeObject(_allComponents, SingletonBase<SolutionManager>.This.ProjectParserSettings);
        }

        private string SerializeSingleChannel()
        {
            return JsonConvert.SerializeObject(this.Component, SingletonBase<SolutionManager>.This.ProjectParserSettings);
        }

        /// <summary>
        /// All-channel names use the NA's model name followed by "_All_Channels". Single-channel
        /// names use the IO module's model name and a two-digit channel. For example, IO model "M"
        /// with channel 3 gives "M_Ch03", and channel 12 gives "M_Ch12".
        /// </summary>
        private string GetDefaultFileName(Core.Models.TempControllerComponent component, bool isSingleChannel)
        {
            if (!isSingleChannel)
            {
                return component.NA.ModelName + @"_All_Channels";
            }

            else
            {
                return $"{component.IO.ModelName}_Ch{component.CalculatedTempControllerChannel:D2}";
            }
        }
        #endregion

        #region         Action Functions

        /// <summary>
        /// Runs a bulk action with a loading message. Errors from the action are shown through
        /// ExceptionHandler and do not propagate. Afterwards, if the device was left on another
        /// channel or ActiveChannel is null, this view's channel is activated again. Only a failure
        /// in that restore or in ExceptionHandler escapes, wrapped as CriticalError; the callers
        /// route it to CriticalExceptionHandler, which closes the view. LoadingMessage is cleared
        /// in every case.
        /// </summary>
        private async Task ActionAsync(Func<Task> action)
        {
            try
            {
                try
                {
                    LoadingMessage = SingletonBase<LanguageManager>.This.UI["View.SplashScreen.Message.Initializing"];
                    await action();
                }
                catch (Exception ex)
                {
                    ExceptionHandler(ex);
                }
                finally
                {
                    // The bulk loops leave the last channel in _allComponents active, so this
                    // restore normally runs after them.
                    if (ActiveChannel != Component.CalculatedTempControllerChannel)
                    {
                        LoadingMessage = SingletonBase<LanguageManager>.This.UI.Format("Component.TempController.Text.RestoringActiveChannel");
                        await ActivateChannel(Component, CancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SolmetorException(ex, TempControllerCode.CriticalError);
            }
            finally
            {
                LoadingMessage = null;
            }
        }

        /// <summary>
        /// Clears IsEditable for the whole operation, which disables every command and closing.
        /// Returning early after a declined prompt or a cancelled dialog still passes through the
        /// finally block that sets it back. Inside ActionAsync, every channel's device values are
        /// pulled and then the .tca file is written. A critical error is reported only after
        /// IsEditable is restored, because the handler closes the view.
        /// </summary>
        private async Task SaveAllOnlineValuesAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteSaveOnlineValues())
                {
                    return;
                }
                IsEditable = false;
                LoadingMessage = null;
            }

            Exception? criticalException = null;

            try
            {
                // The confirmation and the save dialog both come before any device traffic, so
                // declining either leaves monitoring and auto-tuning running.
                if (!ConfirmPullOnlineValuesAllChannels())
                {
                    return;
                }
                string savePath = ShowSaveFileDialog(AllChannelsFileFilter, GetDefaultFileName(Component, false));
                if (string.IsNullOrEmpty(savePath))
                {
                    return;
                }

                await ActionAsync(async () =>
                {
                    await PullOnlineValuesAllChannelsParameterAsync(CancellationToken);

                    LogCollection.Add(TempControllerCode.ReadAllChannelsCompleted);
                    SaveFile(savePath);
                });
            }
            catch (Exception ex)
            {
                criticalException = ex;
            }
            finally
            {
                lock (_lockObject)
                {
                    IsEditable = true;
                }
            }

            if (criticalException != null)
            {
                CriticalExceptionHandler(criticalException);
            }
        }

        /// <summary>
        /// With overwrite false, each channel's current in-memory values are written to the device
        /// as they are. With overwrite true, this channel is serialized once and copied into every
        /// other channel before the writes start. That copy happens outside ActionAsync, so the
        /// other channels keep the copied values however the writes end. Declining the prompt
        /// returns before any copy or write.
        /// </summary>
        private async Task WriteAllChannelsAsync(bool overwrite)
        {
            lock (_lockObject)
            {
                if (!CanExecuteWriteAll())
                {
                    return;
                }
                IsEditable = false;
                LoadingMessage = null;
            }

            Exception? criticalException = null;

            try
            {
                if (!ConfirmAllChannels(overwrite))
                {
                    return;
                }

                if (overwrite)
                {
                    // Parsed once and read through a fresh reader for each target, so every
                    // channel receives the same values.
                    var jObject = JObject.Parse(SerializeSingleChannel());
                    foreach (var component in _allComponents)
                    {
                        // The source channel is skipped; it already holds these values.
                        if (!ReferenceEquals(component, this.Component))
                        {
                            using (var jsonReader = jObject.CreateReader())
                            {
                                JsonParserUtility.PopulateObject(component, jsonReader);
                            }
                        }
                    }
                }

                await ActionAsync(async () =>
                {
                    await WriteAllChannelsParameterAsync(CancellationToken);
                    AddLogWithMessageBox(TempControllerCode.WriteAllChannelsCompleted);
                });
            }
            catch (Exception ex)
            {
                criticalException = ex;
            }
            finally
            {
                lock (_lockObject)
                {
                    IsEditable = true;
                }
            }

            if (criticalException != null)
            {
                CriticalExceptionHandler(criticalException);
            }
        }

        /// <summary>
        /// Monitoring and auto-tuning are stopped first so the channel switches below do not
        /// interleave with their polling; neither is restarted here. Each channel is then activated
        /// in sorted order and its device values are pulled. Any failure ends the loop and is
        /// rethrown as ReadAllChannelsFailed. This includes a failure to stop auto-tuning, because
        /// throwException is true.
        /// </summary>
        private async Task PullOnlineValuesAllChannelsParameterAsync(CancellationToken cancellationToken)
        {
            // Stop the monitoring to avoid component's unexpected behavior.
            try
            {
                await StopMonitoringAsync();
                await StopAutoTuningAsync(true);

                foreach (var component in _allComponents)
                {
                    // The progress text names the slot, the IO name and the configured channel of
                    // the channel being read.
                    LoadingMessage = SingletonBase<LanguageManager>.This.UI.Format("Component.TempController.Text.ReadingParameter", component.IO.Slot, component.IO.Name, component.TempControllerChannel);
                    await ActivateChannel(component, CancellationToken);
                    await component.PullOnlineValuesAsync(CancellationToken);
                }
            }
            catch (Exception ex)
            {
                throw new SolmetorException(ex, TempControllerCode.ReadAllChannelsFailed);
            }
        }

        /// <summary>
        /// Follows the same sequence as the pull: stop both loops, then activate each channel in
        /// turn and write all of its parameters. The first failure ends the loop, leaving later
        /// channels unwritten, and is rethrown as WriteAllChannelsFailed.
        /// </summary>
        private async Task WriteAllChannelsParameterAsync(CancellationToken cancellationToken)
        {
            // Stop the monitoring to avoid component's auto-tuning's unexpected behavior.
            try
            {
                await StopMonitoringAsync();
                await StopAutoTuningAsync(true);

                foreach (var component in _allComponents)
                {
                    LoadingMessage = SingletonBase<LanguageManager>.This.UI.Format("Component.TempController.Text.WritingParameter", component.IO.Slot, component.IO.Name, component.TempControllerChannel);
                    await ActivateChannel(component, cancellationToken);
                    await component.WriteAllParameterAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                throw new SolmetorException(ex, TempControllerCode.WriteAllChannelsFailed);
            }
        }
        #endregion

        #region         Parameter Functions

        /// <summary>
        /// Uses the same guard-then-flag pattern and pulls device values for this view's channel
        /// only.
        /// </summary>
        private async Task PullOnlineValuesAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteReadAll())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.PullOnlineValuesAsync(CancellationToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Sends the lock request, then recomputes IsLocked from ParameterLockParam's online value.
        /// Unlike UpdateParameterLockStateAsync, it does not issue its own read of that parameter.
        /// </summary>
        private async Task LockParameterAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteLock())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.SetLockAsync(true, CancellationToken);
                ApplyLocking();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Mirror of LockParameterAsync that sends the unlock request.
        /// </summary>
        private async Task UnlockParameterAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteUnlock())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.SetLockAsync(false, CancellationToken);
                ApplyLocking();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Starts PID on the device, then reads PIDControlParam back. The header and IsPIDRunning
        /// therefore follow what the device reports, not what was requested.
        /// </summary>
        private async Task RunPIDAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteRunPID())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.SetPIDRunStateAsync(true, CancellationToken);
                await UpdatePIDRunStateAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Mirror of RunPIDAsync that stops PID, followed by the same read-back.
        /// </summary>
        private async Task StopPIDAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteStopPID())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.SetPIDRunStateAsync(false, CancellationToken);
                await UpdatePIDRunStateAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Passes the current IsPIDRunning, so the stored state is the run state last read from the
        /// device. It then refreshes the header, which also shows the stored state.
        /// </summary>
        private async Task SavePIDAsync()
        {
            lock (_lockObject)
            {
                if (!CanExecuteSavePID())
                {
                    return;
                }
                IsCommunicating = true;
            }

            try
            {
                await Component.SavePIDRunStateAsync(IsPIDRunning, CancellationToken);
                await UpdatePIDRunStateAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex);
            }
            finally
            {
                lock (_lockObject)
                {
                    IsCommunicating = false;
                }
            }
        }

        /// <summary>
        /// Reads PIDControlParam from the device, then rebuilds the header and the run flag from
        /// the PID status parameters' online values.
        /// </summary>
        private async Task UpdatePIDRunStateAsync()
        {
            await Comm.ReadParameterAsync(Component.PIDControlParam, CancellationToken);

            ApplyPIDControlHeader();
            ApplyPIDRunning();
        }

        /// <summary>
        /// Reads ParameterLockParam from the device and updates IsLocked from it.
        /// </summary>
        private async Task UpdateParameterLockStateAsync()
        {
            await Comm.ReadParameterAsync(Component.ParameterLockParam, CancellationToken);

            ApplyLocking();
        }

        #endregion

        #region         Monitoring/AutoTuning Functions

        /// <summary>
        /// Takes the token source and task under the lock, then cancels and awaits outside it. This
        /// matters because MonitoringAsync's finally block needs the same lock to clear them, and
        /// an await cannot sit inside a lock block. If monitoring is off, both stay null and the
        /// method returns at once. When the await finishes, the loop has already cleared its fields
        /// and IsMonitoring.
        /// </summary>
        private async Task StopMonitoringAsync()
        {
            Task? monitoringTask = null;
            CancellationTokenSource? monitoringCancellationTokenSource = null;

            lock (_lockObject)
            {
                if (IsMonitoring)
                {
                    monitoringCancellationTokenSource = _monitoringCts;
                    monitoringTask = _monitoringTask;
                }
            }

            if (monitoringCancellationTokenSource != null)
            {
                monitoringCancellationTokenSource.Cancel();
            }

            if (monitoringTask != null)
            {
                await monitoringTask;
            }
        }

        /// <summary>
        /// Reads StatusParam, waits 200 ms and repeats until the view token or _monitoringCts is
        /// cancelled; the linked source lets either one stop it. Exceptions thrown once
        /// cancellation is requested, such as from Task.Delay, are swallowed. Other exceptions are
        /// reported as MonitoringAborted. It reads _monitoringCts before its first await, so that
        /// field must be assigned before this method is called.
        /// </summary>
        private async Task MonitoringAsync()
        {
            try
            {
                using CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, _monitoringCts.Token);

                try
                {
                    while (!linkedCts.IsCancellationRequested)
                    {
                        await Comm.ReadParameterAsync(Component.StatusParam, linkedCts.Token);

                        await Task.Delay(MonitoringInterval, linkedCts.Token);
                    }
                }
                catch
                {
                    if (!linkedCts.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Clears the fields and the flag so that StartMonitoring can launch a new
                    // loop.
                    lock (_lockObject)
                    {
                        _monitoringCts.Dispose();
                        _monitoringCts = null;
                        _monitoringTask = null;
                        IsMonitoring = false;
                    }
                }
            }
            catch (Exception ex)
            {
                var criticalException = new SolmetorException(ex, TempControllerCode.MonitoringAborted);
                ExceptionHandler(criticalException);
            }
        }

        /// <summary>
        /// The check, the flag, the token source and the task are all set in one lock, so only one
        /// tuning loop starts. _autoTuningCts is created before AutoTuningAsync is called because
        /// that method links to it synchronously. A value of true, passed from InitializeAsync,
        /// follows a tuning the device is already running; null or false starts a new one. The task
        /// is not awaited here, and its errors are handled inside AutoTuningAsync.
        /// </summary>
        private void RunAutoTuning(bool? isAlreadyRunning)
        {
            lock (_lockObject)
            {
                if (CanExecuteRunAutoTuning(isAlreadyRunning))
                {
                    IsAutoTuning = true;
                    _autoTuningCts = new CancellationTokenSource();
                    _autoTuningTask = AutoTuningAsync(isAlreadyRunning);
                }
            }
        }

        /// <summary>
        /// Writes 0 to TuningControlParam first, even when no local loop exists, so a tuning on the
        /// device is stopped anyway. Any local loop is then cancelled and awaited outside the lock.
        /// Errors are dropped once the view token is cancelled. Otherwise they are rethrown when
        /// throwException is true, as the bulk channel actions request, or shown through
        /// ExceptionHandler for the stop command.
        /// </summary>
        private async Task StopAutoTuningAsync(bool throwException)
        {
            try
            {
                await Comm.WriteParameterAsync(Component.TuningControlParam, (ushort)0, CancellationToken);

                Task? autoTuningTask = null;
                CancellationTokenSource? autoTuningCancellationTokenSource = null;

                lock (_lockObject)
                {
                    if (IsAutoTuning)
                    {
                        autoTuningCancellationTokenSource = _autoTuningCts;
                        autoTuningTask = _autoTuningTask;
                    }
                }

                if (autoTuningCancellationTokenSource != null)
                {
                    autoTuningCancellationTokenSource.Cancel();
                }

                if (autoTuningTask != null)
                {
                    await autoTuningTask;
                }
            }
            catch (Exception ex)
            {
                // Ignore when the token is cancelled.
                if (CancellationToken.IsCancellationRequested)
                {
                }

                else if (throwException)
                {
                    throw;
                }

                else
                {
                    ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// A new run writes 0 to TuningControlParam, writes the tuning point and tuning PID
        /// settings, then writes 1 to start tuning. Every second it reads StatusParam and stops
        /// once AutoTuningStatusParam's raw value is 0, then reads back the proportional band,
        /// integral time and derivative time. completed is set only after those reads, so a
        /// cancelled or failed run shows no completion message.
        /// </summary>
        private async Task AutoTuningAsync(bool? isAlreadyRunning)
        {
            try
            {
                var completed = false;
                using CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, _autoTuningCts.Token);
                try
                {
                    if (isAlreadyRunning != true)
                    {
                        await Comm.WriteParameterAsync(Component.TuningControlParam, (ushort)0, linkedCts.Token);
                        await Comm.WriteParameterAsync(Component.TuningPointParam, linkedCts.Token, true);
                        await Comm.WriteParameterAsync(Component.TuningPIDParam, linkedCts.Token, true);
                        await Comm.WriteParameterAsync(Component.TuningControlParam, (ushort)1, linkedCts.Token);
                    }

                    AutoTuningMessage = SingletonBase<LanguageManager>.This.UI.Format("Component.TempController.Text.AutoTuningMessage", Component.TuningPointParam.OnlineEnumValue, Component.TuningPIDParam.OnlineEnumValue);
                    // The delay comes before the read, so the first status check happens one
                    // second after this point.
                    while (!linkedCts.IsCancellationRequested)
                    {
                        await Task.Delay(AutoTuningMonitoringInterval, linkedCts.Token);
                        await Comm.ReadParameterAsync(Component.StatusParam, linkedCts.Token);
                        if (Component.AutoTuningStatusParam.OnlineRawValue == 0)
                        {
                            break;
                        }
                    }

                    await Comm.ReadParameterAsync(Component.ProportionalBandParam, linkedCts.Token);
                    await Comm.ReadParameterAsync(Component.IntegralTimeParam, linkedCts.Token);
                    await Comm.ReadParameterAsync(Component.DerivativeTimeParam, linkedCts.Token);
                    completed = true;
                }
                catch
                {
                    // Cancellation from either token ends the run quietly, including the cancel
                    // that StopAutoTuningAsync issues after writing 0.
                    if (!linkedCts.IsCancellationRequested)
                    {
                        throw;
                    }
                }
                finally
                {
                    // State is cleared under the lock before the completion message, so
                    // IsAutoTuning is already false when the message box appears.
                    lock (_lockObject)
                    {
                        AutoTuningMessage = null;
                        _autoTuningCts.Dispose();
                        _autoTuningCts = null;
                        _autoTuningTask = null;
                        IsAutoTuning = false;
                    }

                    if (completed)
                    {
                        AutoTuningMessage = SingletonBase<LanguageManager>.This.UI["Component.TempController.Text.Completed"];
                        AddLogWithMessageBox(TempControllerCode.AutoTuningCompleted);
                    }
                }
            }
            catch (Exception ex)
            {
                var criticalException = new SolmetorException(ex, TempControllerCode.AutoTuningAborted);
                ExceptionHandler(criticalException);
            }
        }
        #endregion

        #region         File Dialog Functions

        /// <summary>
        /// Creates the component save directory if it is missing and opens the dialog there.
        /// Returns null when the dialog is cancelled, and the callers check for that.
        /// </summary>
        private string ShowOpenFileDialog()
        {
            EnsureDirectoryExists(ComponentSaveDirectory);

            var fileDialog = new OpenFileDialog
            {
                Filter = AllFileFilter,
                ShowReadOnly = true,
                ValidateNames = true,
                CheckFileExists = true,
                CheckPathExists = true,
                InitialDirectory = ComponentSaveDirectory
            };

            return fileDialog.ShowDialog() == true ? fileDialog.FileName : null;
        }

        /// <summary>
        /// Creates the save directory if needed and opens there with the given filter and default
        /// name, prompting before overwrite. Returns null on cancel.
        /// </summary>
        private string ShowSaveFileDialog(string filter, string fileName)
        {
            EnsureDirectoryExists(ComponentSaveDirectory);

            var fileDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                OverwritePrompt = true,
                FileName = fileName,
                InitialDirectory = ComponentSaveDirectory,
                Filter = filter,

            };

            return fileDialog.ShowDialog() == true ? fileDialog.FileName : null;
        }
        #endregion

        #region         Private Functions

        /// <summary>
        /// The component is reset only when the confirmation returns true.
        /// </summary>
        private void ResetToDefault()
        {
            if (SingletonBase<AppManager>.This.ConfirmResetParameterValue(Component.Name))
            {
                Component.ResetToDefault();
            }
        }

        /// <summary>
        /// IsMonitoring, the token source and the task are set in one lock, and _monitoringCts is
        /// assigned before MonitoringAsync runs. A call while monitoring is already on does
        /// nothing. The task is not awaited here; StopMonitoringAsync awaits it.
        /// </summary>
        private void StartMonitoring()
        {
            lock (_lockObject)
            {
                if (!IsMonitoring)
                {
                    IsMonitoring = true;
                    _monitoringCts = new CancellationTokenSource();
                    _monitoringTask = MonitoringAsync();
                }
            }
        }

        /// <summary>
        /// Yes continues the partial load; No makes PopulateAllChannels cancel the open.
        /// </summary>
        private bool ConfirmChannelsMismatch()
        {
            return MessageBox.Show(
                SingletonBase<LanguageManager>.This.UI["Component.TempController.Text.ConfirmChannelsMismatch"],
                nameof(IOGuide2),
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The same Yes/No question is used for both bulk writes, with the text chosen by whether
        /// other channels will be overwritten.
        /// </summary>
        private bool ConfirmAllChannels(bool overwrite)
        {
            string message;

            if (overwrite)
            {
                message = SingletonBase<LanguageManager>.This.UI["Component.TempController.Text.ConfirmOverwriteAllChannels"];
            }
            else
            {
                message = SingletonBase<LanguageManager>.This.UI["Component.TempController.Text.ConfirmWriteAllChannels"];
            }

            return MessageBox.Show(
                message,
                nameof(IOGuide2),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private bool ConfirmPullOnlineValuesAllChannels()
        {
            return MessageBox.Show(
                SingletonBase<LanguageManager>.This.UI["Component.TempController.Text.ConfirmPullOnlineValuesAllChannels"],
                nameof(IOGuide2),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Runs whenever a state flag changes and after a copy. A command left out of this list is
        /// not re-queried when those states change.
        /// </summary>
        private void NotifyCanExecuteChangedAllCommands()
        {
            OpenRecentCommand.NotifyCanExecuteChanged();
            OpenAllChannelsCommand.NotifyCanExecuteChanged();
            SaveAllChannelsCommand.NotifyCanExecuteChanged();
            SaveAllOnlineValuesCommand.NotifyCanExecuteChanged();
            OpenSingleChannelCommand.NotifyCanExecuteChanged();
            SaveSingleChannelCommand.NotifyCanExecuteChanged();
            ResetToDefaultCommand.NotifyCanExecuteChanged();
            StartMonitoringCommand.NotifyCanExecuteChanged();
            StopMonitoringCommand.NotifyCanExecuteChanged();
            LockParameterCommand.NotifyCanExecuteChanged();
            UnlockParameterCommand.NotifyCanExecuteChanged();
            ReadAllCommand.NotifyCanExecuteChanged();
            WriteAllCommand.NotifyCanExecuteChanged();
            WriteAllChannelsCommand.NotifyCanExecuteChanged();
            OverwriteAllChannelsCommand.NotifyCanExecuteChanged();
            PullOnlineValuesCommand.NotifyCanExecuteChanged();
            RunAutoTuningCommand.NotifyCanExecuteChanged();
            StopAutoTuningCommand.NotifyCanExecuteChanged();
            RunPIDCommand.NotifyCanExecuteChanged();
            StopPIDCommand.NotifyCanExecuteChanged();
            SavePIDCommand.NotifyCanExecuteChanged();
            CopyCommand.NotifyCanExecuteChanged();
            PasteCommand.NotifyCanExecuteChanged();
        }
        #endregion

        #region         Exception Handler & LogCollection

        /// <summary>
        /// Records the error in this view's log and shows it in a message box. It is also installed
        /// on each command provider during InitializeAsync.
        /// </summary>
        private void ExceptionHandler(Exception ex)
        {
            LogCollection.Add(ex);
            MessageBoxUtility.Show(ex, MessageBoxButton.OK);
        }

        /// <summary>
        /// Logs to the application-wide LogService and closes this view. It is reached only after a
        /// bulk action fails critically, for example when the original channel cannot be restored.
        /// </summary>
        private void CriticalExceptionHandler(Exception ex)
        {
            SingletonBase<LogService>.This.AddLog(ex, true);
            Close();
        }

        /// <summary>
        /// Logs the code with its parameters and shows the same message in a message box.
        /// </summary>
        private void AddLogWithMessageBox(System.Enum code, params object[] parameters)
        {
            LogCollection.Add(code, parameters);
            MessageBoxUtility.Show(code, MessageBoxButton.OK, parameters);
        }

        #endregion

        #region         PropertyChanged Event Handler

        private void OnOpenRecentExecuted(string filePath)
        {
            OpenFile(filePath);
        }

        /// <summary>
        /// Both open commands use the same dialog and filter and dispatch on the chosen file's
        /// extension, so either command can load either file type.
        /// </summary>
        private void OnOpenAllChannelsExecuted()
        {
            string filePath = ShowOpenFileDialog();
            if (filePath != null)
            {
                OpenFile(filePath);
            }
        }

        private void OnOpenSingleChannelExecuted()
        {
            string filePath = ShowOpenFileDialog();
            if (filePath != null)
            {
                OpenFile(filePath);
            }
        }

        /// <summary>
        /// Always offers the .tca filter with the NA-based default name.
        /// </summary>
        private void OnSaveAllChannelsExecuted()
        {
            string savePath = ShowSaveFileDialog(AllChannelsFileFilter, GetDefaultFileName(Component, false));
            if (savePath != null)
            {
                SaveFile(savePath);
            }
        }

        /// <summary>
        /// Offers the .tcs filter with the channel-based default name, for example "M_Ch03".
        /// </summary>
        private void OnSaveSingleChannelExecuted()
        {
            string savePath = ShowSaveFileDialog(SingleChannelFileFilter, GetDefaultFileName(Component, true));
            if (savePath != null)
            {
                SaveFile(savePath);
            }
        }

        private async Task OnSaveAllOnlineValuesExecutedAsync()
        {
            await SaveAllOnlineValuesAsync();
        }

        private async Task OnWriteAllChannelsExecutedAsync()
        {
            await WriteAllChannelsAsync(false);
        }

        private async Task OnOverwriteAllChannelsExecutedAsync()
        {
            await WriteAllChannelsAsync(true);
        }

        private async Task OnStopAutoTuningExecutedAsync()
        {
            await StopAutoTuningAsync(false);
        }

        /// <summary>
        /// Refreshes all commands afterwards so that Paste is re-evaluated now that a copied value
        /// may exist.
        /// </summary>
        private void OnCopyExecuted()
        {
            SingletonBase<ClipboardManager>.This.CopyTempController(Component);
            LogCollection.Add(TempControllerCode.Copied);
            NotifyCanExecuteChangedAllCommands();
        }

        /// <summary>
        /// Re-checks the guard at run time and does nothing if it fails.
        /// </summary>
        private void OnPasteExecuted()
        {
            if (!CanExecutePaste())
            {
                return;
            }

            SingletonBase<ClipboardManager>.This.PasteTempController(Component);
            LogCollection.Add(TempControllerCode.Pasted);
        }

        #endregion

        #region         Implemented Interfaces

        /// <summary>
        /// The view can close only when no bulk action has cleared IsEditable and no single-channel
        /// device action is running.
        /// </summary>
        public override bool CanClose() => IsEditable && !IsCommunicating;

        #endregion

        #region 		CanExecute Functions

        /// <summary>
        /// Paste also needs a copied temperature-controller value on the shared clipboard manager.
        /// </summary>
        private bool CanExecutePaste()
        {
            return IsEditable && !IsCommunicating && SingletonBase<ClipboardManager>.This.TempControllerCopyValue != null;
        }

        private bool CanExecuteOpen()
        {
            return IsEditable && !IsCommunicating;
        }

        private bool CanExecuteSave()
        {
            return IsEditable && !IsCommunicating;
        }

        private bool CanExecuteSaveOnlineValues()
        {
            return IsEditable && !IsCommunicating;
        }

        /// <summary>
        /// The monitoring commands ignore IsCommunicating, so monitoring can be started or stopped
        /// while a device read is running.
        /// </summary>
        private bool CanExecuteStartMonitoring()
        {
            return IsEditable && !IsMonitoring;
        }

        private bool CanExecuteStopMonitoring()
        {
            return IsEditable && IsMonitoring;
        }

        private bool CanExecuteLock()
        {
            return IsEditable && !IsLocked && !IsCommunicating;
        }

        private bool CanExecuteUnlock()
        {
            return IsEditable && IsLocked && !IsCommunicating;
        }

        private bool CanExecuteReadAll()
        {
            return IsEditable && !IsCommunicating;
        }

        private bool CanExecuteWriteAll()
        {
            // Writing is refused while the device parameters are locked, on top of the usual
            // editable and idle checks.
            return IsEditable && !IsLocked && !IsCommunicating;
        }

        private bool CanExecuteWriteAllChannels()
        {
            return IsEditable && !IsLocked && !IsCommunicating;
        }

        private bool CanResetToDefault()
        {
            return IsEditable && !IsCommunicating;
        }

        private bool CanExecuteRunAutoTuning(bool? isAlreadyRunning)
        {
            return IsEditable && !IsAutoTuning && !IsLocked && !IsCommunicating;
        }

        /// <summary>
        /// Stopping is refused while parameters are locked, just as starting is.
        /// </summary>
        private bool CanExecuteStopAutoTuning()
        {
            return IsEditable && IsAutoTuning && !IsLocked && !IsCommunicating;
        }

        /// <summary>
        /// Running PID needs PID to be stopped now, but does not depend on the parameter lock.
        /// </summary>
        private bool CanExecuteRunPID()
        {
            return IsEditable && !IsPIDRunning && !IsCommunicating;
        }

        private bool CanExecuteStopPID()
        {
            return IsEditable && IsPIDRunning && !IsCommunicating;
        }

        private bool CanExecuteSavePID()
        {
            return IsEditable && !IsCommunicating;
        }
        #endregion
    }
}
