/*
 * A project is a named .IOGP file holding network adapters, plus the monitoring and
 * synchronization state that drives communication with them. Monitoring and synchronization share
 * one NACommunicators instance: StartCommunicate creates it only when none exists, and
 * StopCommunicateAsync releases it only once neither mode is on. Mode flags and the communicators
 * field are guarded by _lockObject. Path, interval and mode changes all feed UpdateDisplayName,
 * which appends the active modes to the name. IsChanged compares a JSON snapshot stored by Update
 * with a new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public class Project : ObservableObject, ISolmetorModel
    {
        /// <summary>
        /// Update compares file extensions with this value case-insensitively.
        /// </summary>
        public const string EXTENSION = ".IOGP";

        /// <summary>
        /// C# lock is re-entrant for the same thread, so nested locking (StartMonitoring, then
        /// StartCommunicate, then the NACommunicators setter) does not deadlock.
        /// </summary>
        internal readonly object _lockObject = new object();

        /// <summary>
        /// Snapshot of the JSON passed to Update; while null, IsChanged always reports true.
        /// </summary>
        private JObject _compareObject;

        private bool _isSelected;

        private bool _isMonitoring;

        private bool _isSynchronizing;

        private string _displayName;

        private NACommunicators _naCommunicators;

        public NACommunicators NACommunicators
        {
            get
            {
                lock (_lockObject)
                {
                    return _naCommunicators;
                }
            }
            private set
            {
                lock (_lockObject)
                {
                    // Set returns false when the value is unchanged, which skips the
                    // IsCommunicating notice and the command requery below.
                    if (!Set(ref _naCommunicators, value))
                        return;
                }

                RaisePropertyChanged(nameof(IsCommunicating));

                // Makes WPF re-evaluate command CanExecute so controls tied to communication state
                // refresh.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string DisplayName => _displayName;

        public string Description { get; set; }

        public Solution Solution { get; internal set; }

        public NACollection NAList { get; }

        public FilePathProperty FilePathProperty { get; }

        public MonitoringIntervalProperty MonitoringIntervalProperty { get; }

        public NumberOfNetworkAdaptersProperty NumberOfNetworkAdapterProperty { get; }

        public PowerModuleConfigurationValidationProperty PowerModuleConfigurationValidationProperty { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        /// <summary>
        /// A non-null communicators object is what marks communication as running.
        /// </summary>
        public bool IsCommunicating => NACommunicators != null;

        public bool IsMonitoring
        {
            get
            {
                lock (_lockObject)
                {
                    return _isMonitoring;
                }
            }
            internal set
            {
                lock (_lockObject)
                {
                    _isMonitoring = value;
                }

                // The flag is written under the lock but notified after it; StartMonitoring and
                // StopMonitoringAsync set it while holding the lock, so on those paths
                // notification still runs under it.
                RaisePropertyChanged(nameof(IsMonitoring));
                UpdateDisplayName();
            }
        }

        public bool IsSynchronizing
        {
            get
            {
                lock (_lockObject)
                {
                    return _isSynchronizing;
                }
            }
            internal set
            {
                lock (_lockObject)
                {
                    _isSynchronizing = value;
                }

                RaisePropertyChanged(nameof(IsSynchronizing));
                UpdateDisplayName();
            }
        }

        /// <summary>
        /// Setting the name keeps the directory and rebuilds the path, for example FilePath
        /// "dir/Old.IOGP" with Name "New" gives "dir/New.IOGP".
        /// </summary>
        public string Name
        {
            get => Path.GetFileNameWithoutExtension(FilePath);
            set
            {
                FilePath = GetProjectFullPath(Path.GetDirectoryName(FilePath), value);
                UpdateProperties();
            }
        }

        public string Directory => Path.GetDirectoryName(FilePath);

        public string FilePath
        {
            // The path lives in FilePathProperty, so this wrapper and that parameter always show
            // the same value.
            get => FilePathProperty.RawValue;
            private set
            {
                FilePathProperty.RawValue = value;
                UpdateProperties();
            }
        }

        public int MonitoringInterval
        {
            get => MonitoringIntervalProperty.RawValue;
            set
            {
                MonitoringIntervalProperty.RawValue = value;
                RaisePropertyChanged(nameof(MonitoringInterval));
                UpdateDisplayName();
            }
        }

        public int NumberOfNetworkAdapter
        {
            get => NumberOfNetworkAdapterProperty.RawValue;
            // NACollection sets this whenever the adapter list changes.
            internal set => NumberOfNetworkAdapterProperty.RawValue = value;
        }

        public bool PowerModuleConfigurationValidation
        {
            get => PowerModuleConfigurationValidationProperty.RawValue;
            set
            {
                // Adapters are reconfigured only when the flag actually changes.
                if (PowerModuleConfigurationValidationProperty.RawValue != value)
                {
                    PowerModuleConfigurationValidationProperty.RawValue = value;
                    UpdateConfiguration();
                }
            }
        }

        public Project()
        {
            // NAList is created first because NACollection stores this project as its owner.
            NAList = new NACollection(this);

            Description =
                LanguageManager.This.UI[nameof(UIMessageCode.Model) + "." + nameof(Project) + "." + nameof(Description)];
            FilePathProperty = new FilePathProperty();
            MonitoringIntervalProperty = new MonitoringIntervalProperty(MonitoringIntervalProperty.DefaultValue);
            NumberOfNetworkAdapterProperty = new NumberOfNetworkAdaptersProperty();
            // Power-module validation starts switched on.
            PowerModuleConfigurationValidationProperty = new PowerModuleConfigurationValidationProperty(true);
        }

        public Project(string filePath) : this()
        {
            // No JSON is passed here, so the snapshot is cleared and IsChanged reports true; a
            // path without the .IOGP extension leaves FilePath unset.
            Update(filePath);
        }

        private void UpdateDisplayName()
        {
            // Example: name "Line1", monitoring at 100 ms and synchronizing gives "Line1 -
            // <monitoring text> (@100ms), <synchronizing text>"; with neither mode on it stays
            // "Line1".
            string name = Name;

            List<string> state = new List<string>();
            if (IsMonitoring)
                state.Add($"{LanguageManager.This.UI[nameof(UIMessageCode.View) + "." + nameof(UIMessageCode.StatusBar) + "." + nameof(UIMessageCode.TextBlock) + "." + nameof(UIMessageCode.Monitoring)]} (@{MonitoringInterval}ms)");
            if (IsSynchronizing)
                state.Add(LanguageManager.This.UI[nameof(UIMessageCode.View) + "." + nameof(UIMessageCode.StatusBar) + "." + nameof(UIMessageCode.TextBlock) + "." + nameof(UIMessageCode.Synchronizing)]);
            if (state.Any())
                name += $" - {string.Join(", ", state)}";

            _displayName = name;
            RaisePropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// Only adapters that can communicate get their monitoring time reset and loggers for slots
        /// with process-image logging on. Every file from one start shares the same timestamp and
        /// lies under ProcessImageLogDirectory in a folder named after the project, with the slot
        /// number padded to two digits (slot 3 becomes "03").
        /// </summary>
        private void InitializeMonitoring(ILogService logService, DateTime dateTime)
        {
            foreach (var na in NAList.Where(na => na.CanCommunicate))
            {
                na.ResetLastMonitoringTime();

                foreach (var io in na.IOExpansionSlot)
                {
                    if (io.ProcessImageLogging)
                    {
                        string fileName =
                            $"{na.Name}_{io.Slot:D2}_{io.Name}_{dateTime:yyyyMMdd}_{dateTime:HHmmss}.csv";

                        io.ProcessImageLogger = new ProcessImageLogger(logService, io,
                            Path.Combine(PathUtility.ProcessImageLogDirectory, Name, fileName));

                        logService.AddLog(LoggerCode.ProcessImageLoggingStarted, io.DisplayName, io.ProcessImageLogger.FilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same CanCommunicate filter as InitializeMonitoring, disposing each logger and
        /// clearing it so the next start makes new files.
        /// </summary>
        private void RemoveProcessImageLogger()
        {
            foreach (var na in NAList.Where(na => na.CanCommunicate))
            {
                foreach (SolmetorIO io in na.IOExpansionSlot)
                {
                    if (io.ProcessImageLogger != null)
                    {
                        io.ProcessImageLogger.Dispose();
                        io.ProcessImageLogger = null;
                    }
                }
            }
        }

        private void UpdateConfiguration()
        {
            foreach (var na in NAList)
            {
                na.UpdateConfiguration();
            }
        }

        /// <summary>
        /// Returns false only when a snapshot exists and JToken.DeepEquals finds it structurally
        /// equal to the given object; with no snapshot every comparison counts as changed.
        /// </summary>
        public bool IsChanged(JObject compareObject)
        {
            if (_compareObject != null)
            {
                if (JToken.DeepEquals(_compareObject, compareObject))
                    return false;
            }

            return true;
        }

        public void Update(string filePath, string json = null)
        {
            // Any other extension is ignored entirely, leaving path and snapshot as they were;
            // ".iogp" is accepted.
            if (string.Compare(Path.GetExtension(filePath), EXTENSION, true) == 0)
            {
                FilePath = filePath;

                if (string.IsNullOrEmpty(json))
                {
                    _compareObject = null;
                }
                else
                {
                    // JObject.Parse throws on text that is not a JSON object, after FilePath has
                    // already been updated.
                    _compareObject = JObject.Parse(json);
                }
            }
        }

        public void SetParameterOffline()
        {
            foreach (var na in NAList)
            {
                na.SetParameterOffline();
            }
        }

        public void SetProcessImageOffline()
        {
            foreach (var na in NAList)
            {
                na.SetProcessImageOffline();
            }
        }

        /// <summary>
        /// Name and FilePath come from the same stored path, so both are notified together.
        /// </summary>
        private void UpdateProperties()
        {
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(FilePath));
            UpdateDisplayName();
        }

        public void StartMonitoring(ILogService logService, ICommService commService)
        {
            bool started = false;

            // Loggers are attached and communication started before IsMonitoring turns true, all
            // under the lock, so a second caller sees the flag and does nothing.
            lock (_lockObject)
            {
                if (!IsMonitoring)
                {
                    InitializeMonitoring(logService, DateTime.Now);

                    // If synchronization already runs, the existing communicators are reused and
                    // nothing new starts.
                    StartCommunicate(logService, commService);

                    IsMonitoring = true;
                    started = true;
                }
            }

            // The started flag lets the cycle reset and the log entry run after the lock is
            // released.
            if (started)
            {
                NACommunicators.ResetMonitoringCycle();
                logService.AddLog(CommManagerCode.MonitoringStart, Name, MonitoringInterval);
            }
        }

        public void StartSynchronize(ILogService logService, ICommService commService)
        {
            bool started = false;

            lock (_lockObject)
            {
                if (!IsSynchronizing)
                {
                    // Same pattern as StartMonitoring, without process-image loggers.
                    StartCommunicate(logService, commService);

                    IsSynchronizing = true;
                    started = true;

                }
            }

            if (started)
            {
                NACommunicators.ResetSynchronizationCycle();
                logService.AddLog(CommManagerCode.SynchronizationStart, Name);
            }
        }

        public async Task StopMonitoringAsync(ILogService logService)
        {
            bool stopped = false;

            lock (_lockObject)
            {
                if (IsMonitoring)
                {
                    // The flag is cleared first so StopCommunicateAsync below sees monitoring as
                    // off.
                    IsMonitoring = false;
                    stopped = true;
                }
            }

            if (stopped)
            {
                NACommunicators.ResetMonitoringCycle();
                // Loggers are disposed before communication stops.
                RemoveProcessImageLogger();
                // Communication actually stops only if synchronization is also off.
                await StopCommunicateAsync();

                logService.AddLog(CommManagerCode.MonitoringStop, Name);
            }
        }

        public async Task StopSynchronizeAsync(ILogService logService)
        {
            bool stopped = false;

            lock (_lockObject)
            {
                if (IsSynchronizing)
                {
                    // The flag is cleared first so StopCommunicateAsync below sees synchronization
                    // as off.
                    IsSynchronizing = false;
                    stopped = true;
                }
            }

            if (stopped)
            {
                NACommunicators.ResetSynchronizationCycle();
                // Communication actually stops only if monitoring is also off.
                await StopCommunicateAsync();

                logService.AddLog(CommManagerCode.SynchronizationStop, Name);
            }
        }

        private void StartCommunicate(ILogService logService, ICommService commService)
        {
            lock (_lockObject)
            {
                // Creating only when none exists is what lets both modes share one communicators
                // object.
                if (!IsCommunicating)
                {
                    NACommunicators = new NACommunicators(logService, commService, this);
                    NACommunicators.Start();
                }
            }
        }

        public async Task StopCommunicateAsync()
        {
            NACommunicators naCommunicatorsToStop = null;

            lock (_lockObject)
            {
                // Does nothing while either mode is still on, so a direct call cannot cut the
                // other mode's communication.
                if (IsCommunicating && !IsMonitoring && !IsSynchronizing)
                {
                    naCommunicatorsToStop = NACommunicators;
                    // The field is detached under the lock and awaited outside it, because C# does
                    // not allow await inside a lock body.
                    NACommunicators = null;
                }
            }

            if (naCommunicatorsToStop != null)
            {
                await naCommunicatorsToStop.StopAsync();
            }
        }

        /// <summary>
        /// Example: "dir" and "A" give "dir/A.IOGP", using the platform's separator.
        /// </summary>
        public static string GetProjectFullPath(string path, string name) => Path.Combine(path, name) + EXTENSION;
    }
}
