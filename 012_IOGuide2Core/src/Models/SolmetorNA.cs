/*
 * Models a network adapter that carries a chain of I/O expansion modules. It also holds its
 * communication bus, its own parameters and monitoring values, and the process image exchanged
 * with the expansions through a Modbus comm port. Any change to the expansion slot recomputes the
 * configuration through NAConfigurator and takes the adapter and modules offline. A process image
 * read runs in a fixed order: monitoring parameters, then the input block, then the output block.
 * Each block is split or assembled by walking the ID-type expansions in slot order, so the byte
 * layout follows slot order. The comm port given to SetCommPort is handed down to every parameter
 * and expansion.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Properties;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models {
    /// <summary>
    /// The adapter is serialized by value. JsonIgnore marks runtime state such as connection, bus,
    /// project, expansion slot and derived text, which a JSON copy leaves out.
    /// </summary>
    [JsonObject(IsReference = false)]
    public class SolmetorNA : SolmetorModule<NARepositoryValue, NAValidationCodes> {

        [JsonProperty(Order = 1)]
        public NetworkAdapterType Type { get; }

        [JsonIgnore]
        public bool CanChangeIPAddress => IPAddressCommParam != null;

        [JsonIgnore]
        public IPAddressCommParam IPAddressCommParam { get; internal set; }

        [JsonIgnore]
        public bool IsConnected {
            // Both read and write go through _lockObject, so threads see a consistent flag; Set
            // raises the change notification while the lock is held.
            get { lock (_lockObject) return _isConnected; }
            internal set { lock (_lockObject) Set(ref _isConnected, value); }
        }

        [JsonIgnore]
        public override int InputLength => _inputLength;

        [JsonIgnore]
        public override int OutputLength => _outputLength;

        [JsonProperty(Order = 1, ItemIsReference = false)]
        public CommBusCollection AvailableCommBus { get; }

        [JsonProperty(Order = 1)]
        public CommStatus CommStatus { get; private set; }

        public override bool IsSynchronizing => Project?.IsSynchronizing ?? false;

        public override bool IsMonitoring => Project?.IsMonitoring ?? false;

        public override bool IsCommunicating => Project?.IsCommunicating ?? false;

        public override bool CanCommunicate => CommBus != null;

        [JsonProperty(Order = 3000)]
        public NAParameter Parameters { get; private set; }

        [JsonProperty(Order = 3000)]
        public MonitoringParameters MonitoringParameters { get; private set; }

        [JsonIgnore]
        public IModbusCommBus CommBus {
            get => _commBus;
            // Only SetCommBus assigns this. The setter announces the names and flags that read the
            // bus, then asks the solution to recheck duplicate buses; outside a project nothing is
            // checked.
            private set {
                _commBus = value;
                RaisePropertyChanged(nameof(CommBus));
                RaisePropertyChanged(nameof(BaseName));
                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged(nameof(CanChangeIPAddress));
                Project?.Solution?.ValidateCommBusDuplication();
            }
        }

        [JsonIgnore]
        public DateTime LastMonitoringTime { get; private set; }

        [JsonIgnore]
        public string LastMonitoringUpdate { get; private set; }

        /// <summary>
        /// Counts only modules with an ID: five modules of which two are NonIDType give 3.
        /// </summary>
        [JsonIgnore]
        public int TotalExpansionCount => IOExpansionSlot.Count - IOExpansionSlot.Where(x => x.NonIDType).Count();

        [JsonIgnore]
        public Dimension TotalModuleSize {
            get => _totalModuleSize;
            private set => Set(ref _totalModuleSize, value);
        }

        [JsonIgnore]
        public string CautionMessage {
            get => _cautionMessage;
            private set => Set(ref _cautionMessage, value);
        }

        [JsonIgnore]
        public override string BaseName {
            get {
                // Without a bus, the text for CommBusType.None is used, so the result always has
                // the form Name [bus].
                var busName = CommBus != null ? CommBus.Description : CommBusCollection.GetCommBusTypeText(CommBusType.None);
                return $"{Name} [{busName}]";
            }
        }

        /// <summary>
        /// An adapter not yet placed in a project shows only its name; inside a project the bus is
        /// appended. Both forms are formatted with the compatible revision.
        /// </summary>
        [JsonIgnore]
        public override string DisplayName => Project == null ? ModuleUtility.ToFormattedString(Name, CompatibleRevision) : ModuleUtility.ToFormattedString(BaseName, CompatibleRevision);

        [JsonIgnore]
        public string TotalIOCurrentDescription {
            get {
                // With power isolation, the adapter and each power expansion module report their
                // own current, one per line. Otherwise a single adapter-wide line is returned
                // without display names. A null LanguageManager yields null entries, which
                // string.Join writes as empty lines.
                if (RepositoryValue?.NASeriesCategory?.PowerIsolated ?? false) {
                    var total = new List<string> { SingletonBase<LanguageManager>.This?.GetTotalIOCurrent(this, displayName: true) };
                    foreach (var io in IOExpansionSlot) {
                        if (io.IsPowerExpansionIO) {
                            total.Add(SingletonBase<LanguageManager>.This?.GetTotalIOCurrent(io, displayName: true));
                        }
                    }
                    return string.Join("\n", total);
                } else {
                    return SingletonBase<LanguageManager>.This?.GetTotalIOCurrent(this, displayName: false);
                }
            }
        }

        [JsonIgnore]
        public List<PowerStatus> PowerCombinations { get; }

        [JsonIgnore]
        public Project Project {
            get => _project;
            internal set => Set(ref _project, value);
        }

        [JsonIgnore]
        public IOExpansionSlot IOExpansionSlot { get; }

        [JsonProperty(Order = 1000)]
        public bool AllowProcessImageUpload { get; }

        [JsonProperty(Order = 1000)]
        public bool FieldPowerCutoffNext { get; }

        [JsonProperty(Order = 2000, IsReference = false)]
        public IMaxDataSize MaxDataSize { get; }

        [JsonProperty(Order = 2000)]
        public int PowerDissipation => PowerDissipationProperty.RawValue;

        [JsonProperty(Order = 2000)]
        public int CurrentForIO => CurrentForIOProperty.RawValue;

        [JsonProperty(Order = 2000)]
        public int MaxExpansion => MaxExpansionProperty.RawValue;

        [JsonIgnore]
        public CommBusTypeProperty CommBusTypeProperty { get; }

        [JsonIgnore]
        public PowerDissipationProperty PowerDissipationProperty { get; }

        [JsonIgnore]
        public CurrentForIOProperty CurrentForIOProperty { get; }

        [JsonIgnore]
        public MaxDataSizeProperty MaxDataSizeProperty { get; }

        [JsonIgnore]
        public MaxExpansionProperty MaxExpansionProperty { get; }

        public override IEnumerable<ISpecParam> Properties {
            get {
                // The list is built on first read and cached for later reads.
                if (_properties == null) _properties = new List<ISpecParam> {
                    ModelNameProperty, MaxDataSizeProperty, MaxExpansionProperty,
                    ModuleSizeProperty, CurrentForIOProperty, PowerDissipationProperty,
                    IOPowerDissipationProperty
                };
                return _properties;
            }
        }

        public SolmetorNA(NetworkAdapterType type, string modelName, ushort deviceID, string series, IMaxDataSize maxDataSize,
            CommBusCollection availableCommBus, Revision firmwareVersion, string image, Dimension moduleSize,
            string caution, int maxExpansion, int currentForIO, int powerDissipation, int ioPowerDissipation,
            bool allowProcessImageUpload, bool fieldPowerCutoffNext)
            : base(modelName, deviceID, series, firmwareVersion, image, moduleSize, caution, ioPowerDissipation) {
            // SetCommBus runs before the remaining properties are assigned, so the CommBus setter
            // and its notifications see only what the base constructor set. An empty collection
            // gives a null FirstOrDefault and leaves no bus. If Update refuses the bus,
            // IncompatibleBusType is thrown from the constructor.
            if (availableCommBus != null) {
                AvailableCommBus = availableCommBus;
                SetCommBus(AvailableCommBus.FirstOrDefault());
            } else {
                // A null collection becomes an empty one, leaving no bus and CanCommunicate false.
                AvailableCommBus = new CommBusCollection();
            }
            Type = type;
            MaxDataSize = maxDataSize ?? throw new ArgumentNullException(nameof(maxDataSize));
            FieldPowerCutoffNext = fieldPowerCutoffNext;
            AllowProcessImageUpload = allowProcessImageUpload;
            CommStatus = new CommStatus();
            CommBusTypeProperty = new CommBusTypeProperty(AvailableCommBus);
            CurrentForIOProperty = new CurrentForIOProperty(currentForIO); 
            MaxDataSizeProperty = new MaxDataSizeProperty(MaxDataSize);
            MaxExpansionProperty = new MaxExpansionProperty(maxExpansion);
            PowerDissipationProperty = new PowerDissipationProperty(powerDissipation);
            IOExpansionSlot = new IOExpansionSlot(this);
            Parameters = new NAParameter();
            MonitoringParameters = new MonitoringParameters();
            PowerCombinations = new List<PowerStatus>();
            // LastMonitoringTime is still DateTime.MinValue here, so the interval is zero and the
            // text starts as 00:00:00.000 (+0ms).
            UpdateLastMonitoringUpdate();
        }

        public override void Init() {
            // Takes the first IPAddressCommParam among the parameters, and only when a Modbus TCP
            // bus is available; otherwise IPAddressCommParam keeps whatever it held before.
            if (AvailableCommBus?.Get(CommBusType.ModbusTCP) != null && Parameters.FirstOrDefault(x => x is IPAddressCommParam) is IPAddressCommParam param) {
                IPAddressCommParam = param;
            }
        }

        /// <summary>
        /// Hands the same port to every parameter, monitoring parameter and expansion module,
        /// skipping null entries, so later reads and writes all go through it.
        /// </summary>
        public override void SetCommPort(ICommPort commPort) {
            CommPort = commPort;
            foreach (var param in Parameters) {
                if (param == null) continue;
                param.CommPort = commPort;
            }
            foreach (var param in MonitoringParameters) {
                if (param == null) continue;
                param.CommPort = commPort;
            }
            foreach (var io in IOExpansionSlot) {
                if (io == null) continue;
                io.SetCommPort(commPort);
            }
        }


        public SolmetorNA Clone() {
            // The objects assigned after the JSON copy are shared with this adapter rather than
            // copied. Init then rebuilds IPAddressCommParam, which JSON leaves out.
            var clone = JsonUtility.DeepCopy(this);
            clone.OnlineDocURL = OnlineDocURL;
            clone.SpecFileInfo = SpecFileInfo;
            clone.RepositoryValue = RepositoryValue;
            clone.Init();
            return clone;
        }

        public void UpdateConfiguration() {
            // Computes sizes, power figures and validation errors from the current slot contents,
            // then lets each IO configurator apply its share and each module refresh its slot.
            var configurator = NAConfigurator.Configuration(this, IOExpansionSlot);
            SetInputLength(configurator.InputSize);
            SetOutputLength(configurator.OutputSize);
            TotalModuleSize = configurator.TotalModuleSize;
            TotalPowerSupply = configurator.TotalPowerSupply;
            CurPowerDissipation = configurator.PowerDissipation;
            TotalPowerDissipation = configurator.TotalPowerDissipation;
            SetConfigurationError(configurator.ValidationError);

            foreach (var ioConfigurator in configurator.IOConfigurators) {
                ioConfigurator.ApplyConfiguration();
                ioConfigurator.IO.UpdateSlot();
            }
            CautionMessage = configurator.CautionMessage;

            // These two values have no setters, so their change is announced here, after the data
            // they read has been updated.
            RaisePropertyChanged(nameof(TotalExpansionCount));
            RaisePropertyChanged(nameof(TotalIOCurrentDescription));
        }

        private void SetConfigurationError(NAValidationCodes configurationError) {
            // Only the configuration-derived flags are cleared before the new result is merged, so
            // other flags in ValidationError survive. For example, an earlier MaxPowerExceeded
            // disappears when the new result lacks it, while a flag outside the cleared ones stays
            // set.
            ValidationError &= ~(NAValidationCodes.IOValidationError);
            ValidationError &= ~(NAValidationCodes.MaxPowerExceeded | NAValidationCodes.IOPowerSupplyRequired);
            ValidationError &= ~(NAValidationCodes.PowerConfigurationError);
            ValidationError |= configurationError;
        }

        public override void Localize(ILocalizeConverter converter) {
            base.Localize(converter);
            foreach (var param in Parameters) param.Localize(converter);
            foreach (var param in MonitoringParameters) param.Localize(converter);
        }

        public override void SetParameterOffline() {
            foreach (var param in Parameters) param.IsOnline = false;
            foreach (var io in IOExpansionSlot) io.SetParameterOffline();
        }

        /// <summary>
        /// The parameters hold values read from the device, until SetParameterOffline.
        /// </summary>
        public bool IsEditing => Parameters.Any(x => x.IsOnline);

        public override void SetProcessImageOffline() {
            foreach (var param in MonitoringParameters) param.IsOnline = false;
            foreach (var io in IOExpansionSlot) io.SetProcessImageOffline();
        }

        /// <summary>
        /// Clears the adapter's parameters and monitoring values, and through those two calls also
        /// the modules' parameters and process images, then calls each module's own SetOffline.
        /// </summary>
        public override void SetOffline() {
            SetParameterOffline();
            SetProcessImageOffline();
            foreach (var io in IOExpansionSlot) io.SetOffline();
        }

        /// <summary>
        /// Looks up the available bus of the same type and updates it from the argument, so every
        /// bus set here is an instance from AvailableCommBus, never the argument itself. Null
        /// clears the bus. An unknown bus type, an Update returning false or any exception inside
        /// all end in IncompatibleBusType.
        /// </summary>
        public void SetCommBus(IModbusCommBus commBus) {
            try {
                if (commBus == null) {
                    CommBus = null;
                    return;
                } else {
                    var target = AvailableCommBus.Get(commBus.BusType);
                    if (target != null) {
                        if (target.Update(commBus)) {
                            CommBus = target;
                            return;
                        }
                    }
                }
            } catch {}
            throw new SolmetorException(ProductServiceCode.IncompatibleBusType, DisplayName, commBus);
        }

        public void ResetLastMonitoringTime() {
            // Makes the next UpdateLastMonitoringUpdate report +0ms instead of the gap since the
            // previous update.
            LastMonitoringTime = DateTime.MinValue;
        }

        /// <summary>
        /// Records the time of a monitoring update and the gap since the previous one. A previous
        /// time of 10:00:00.000 and a new one of 10:00:00.250 give 10:00:00.250 (+250ms); the int
        /// cast drops fractions of a millisecond.
        /// </summary>
        public void UpdateLastMonitoringUpdate(DateTime dateTime = default) {
            var interval = TimeSpan.Zero;
            if (LastMonitoringTime != DateTime.MinValue) interval = dateTime - LastMonitoringTime;
            LastMonitoringTime = dateTime;
            LastMonitoringUpdate = $"{dateTime:HH:mm:ss.fff} (+{(int)interval.TotalMilliseconds}ms)";
            RaisePropertyChanged(nameof(LastMonitoringUpdate));
        }

        public override async Task ParameterReadAsync(CancellationToken cancelToken) {
            // Parameters are read one after another, each awaited before the next starts, so they
            // use the comm port in turn.
            foreach (var param in Parameters) {
                await param.ReadAsync(cancelToken);
            }
        }

        public override async Task ParameterWriteAsync(CancellationToken cancelToken) {
            // Editable parameters are written and read back, and the others are only read, so
            // every parameter goes through a read.
            foreach (var param in Parameters) {
                if (param.IsEditable) {
                    await param.WriteAsync(cancelToken, readAfterWrite: true);
                } else {
                    await param.ReadAsync(cancelToken);
                }
            }
        }

        public async Task ProcessImageReadAsync(CancellationToken cancelToken, bool monitoringParamRead = true) {
            // The flag lets callers skip the monitoring parameters; inputs are still read before
            // outputs.
            if (monitoringParamRead) await MonitoringParameterReadAsync(cancelToken);
            await ProcessImageInputReadAsync(cancelToken);
            await ProcessImageOutputReadAsync(cancelToken);
        }

        public async Task ProcessImageWriteAsync(CancellationToken cancelToken, bool readAfterWrite = true) {
            // The output image is the ID-type modules' project output bytes packed back to back in
            // slot order, padded to an even count. For example, OutputLength 3 gives a 4-byte
            // buffer whose fourth byte stays zero when the modules fill only 3.
            if (OutputLength > 0) {
                var outputSize = GetEvenSize(OutputLength);
                var outputImage = new byte[outputSize];
                var outputIndex = 0;
                foreach (var io in IOExpansionSlot) {
                    if (!io.NonIDType && io.Output != null) {
                        Buffer.BlockCopy(io.Output.ProjectRawValue, 0, outputImage, outputIndex, io.OutputLength);
                        outputIndex += io.OutputLength;
                    }
                }

                // Written at 2048, the same start from which ProcessImageOutputReadAsync reads the
                // output image.
                var writeCommInfo = new ModbusCommInfo(2048, (ushort)outputImage.Length);
                await CommPort.WriteAsync(writeCommInfo, outputImage, cancelToken);
            }
            if (readAfterWrite) {
                // After the ReadAfterWriteDelay pause, the whole image, monitoring parameters
                // included, is read back so the online values reflect the write.
                await TaskUtility.PreciseDelay(ReadAfterWriteDelay, cancelToken);
                await ProcessImageReadAsync(cancelToken);
            }
        }

        public async Task ProcessImageCopyOnlineValueAsync(CancellationToken cancelToken) {
            await ProcessImageReadAsync(cancelToken);
            foreach (var io in IOExpansionSlot) {
                // Only outputs are copied into the project, and NonIDType modules are skipped to
                // match the image layout.
                if (!io.NonIDType) io.Output?.SetProjectRawValue(io.Output.OnlineRawValue);
            }
        }

        public override async Task ParameterCopyOnlineValueAsync(bool isCommunicating, CancellationToken cancelToken) {
            await ParameterReadAsync(cancelToken);
            // Only editable parameters take the device value as their project value; the others
            // keep their project values.
            foreach (var child in Parameters) {
                if (child?.IsEditable ?? false) {
                    child.SetProjectRawValue(child.OnlineRawValue);
                }
            }
        }


        /// <summary>
        /// Reads InputLength, rounded up to even, from 0 and gives each ID-type module the next
        /// InputLength bytes in slot order. If the block is shorter than expected, Take returns
        /// fewer bytes for the later modules.
        /// </summary>
        private async Task ProcessImageInputReadAsync(CancellationToken cancelToken) {
            if (InputLength > 0) {
                var inputSize = GetEvenSize(InputLength);
                var commInfo = new ModbusCommInfo(0, inputSize);
                var inputImage = await CommPort.ReadAsync(commInfo, cancelToken);
                var inputIndex = 0;
                foreach (var io in IOExpansionSlot) {
                    if (!io.NonIDType && io.Input != null) {
                        io.Input.InternelSetOnlineRawValue(inputImage.Skip(inputIndex).Take(io.InputLength).ToArray());
                        inputIndex += io.InputLength;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same slicing as the input read, over the output block at 2048, so these online
        /// values line up with what ProcessImageWriteAsync writes.
        /// </summary>
        private async Task ProcessImageOutputReadAsync(CancellationToken cancelToken) {
            if (OutputLength > 0) {
                var outputSize = GetEvenSize(OutputLength);
                var commInfo = new ModbusCommInfo(2048, outputSize);
                var outputImage = await CommPort.ReadAsync(commInfo, cancelToken);
                var outputIndex = 0;
                foreach (var io in IOExpansionSlot) {
                    if (!io.NonIDType && io.Output != null) {
                        io.Output.InternelSetOnlineRawValue(outputImage.Skip(outputIndex).Take(io.OutputLength).ToArray());
                        outputIndex += io.OutputLength;
                    }
                }
            }
        }

        private async Task MonitoringParameterReadAsync(CancellationToken cancelToken) {
            // A null collection is skipped and nothing is read.
            if (MonitoringParameters != null) {
                foreach (var param in MonitoringParameters) {
                    await param.ReadAsync(cancelToken);
                }
            }
        }

        /// <summary>
        /// Rounds an odd byte count up: 3 gives 4, while 4 and 0 stay as they are; counts above
        /// 65535 wrap in the ushort cast.
        /// </summary>
        private ushort GetEvenSize(int n) {
            if (n % 2 != 0) n++;
            return (ushort)n;
        }

        private void SetInputLength(int value) {
            // InputLength and OutputLength are read-only overrides, so their change is announced
            // from these setters.
            _inputLength = value;
            RaisePropertyChanged(nameof(InputLength));
        }

        private void SetOutputLength(int value) {
            _outputLength = value;
            RaisePropertyChanged(nameof(OutputLength));
        }

        /// <summary>
        /// Pause passed to TaskUtility.PreciseDelay between writing outputs and reading them back.
        /// </summary>
        private const int ReadAfterWriteDelay = 10;
        private Project _project;
        private bool _isConnected;
        private IModbusCommBus _commBus;
        private Dimension _totalModuleSize;
        private int _inputLength;
        private int _outputLength;
        private string _cautionMessage;

        public override IEnumerable<IParam> GetParameters() => Parameters;
    }


    /// <summary>
    /// Holds the adapter's expansion modules in slot order and keeps each module's NA link pointing
    /// at the owning adapter.
    /// </summary>
    public class IOExpansionSlot : HierarchicalObservableCollection<SolmetorNA, SolmetorIO> {
        [JsonIgnore]
        public string Name => SingletonBase<LanguageManager>.This.UI?["Model.IOExpansionSlot.Name"];

        public IOExpansionSlot(SolmetorNA owner) : base(owner) { }

        protected override bool CheckParent(SolmetorIO item) {
            // Returns true only for a module whose NA is unset.
            return item.NA == null;
        }

        protected override void ResetParent(SolmetorIO item) {
            item.NA = null;
        }

        protected override void SetParent(SolmetorIO item) {
            item.NA = Owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            // The configuration is recomputed and everything taken offline before the base handler
            // runs, so listeners see the new sizes and the offline state.
            Owner.UpdateConfiguration();
            Owner.SetOffline();
            base.OnCollectionChanged(e);
        }
    }

}
