/*
 * Models one I/O expansion module in a project. It holds the module's data size, input and output
 * images, parameters, components and power settings, and derives its slot number and display name
 * from its position in the owning NA's expansion slot list. The constructor builds the process
 * images from the data size and links each image back to this module. UpdatePower and
 * ApplyConfigurator write power totals, addresses and validation codes into the module, and
 * SetCommPort connects the parameters and components to a Modbus port. Clone copies the module
 * through JSON and then calls Init, and every parameter transfer is skipped for non-ID modules.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// IsReference = false makes the serializer write this module out in full each time, not as a
    /// reference to an earlier copy.
    /// </summary>
    [JsonObject(IsReference = false)]
    public class SolmetorIO : SolmetorModule<IORepositoryValue, IOValidationCodes>
    {
        IDataSize _ioDataSize;
        /// <summary>
        /// This is the stored setting; the PrimaryPowerSetting getter hides it as Invalid while
        /// AllowPowerRedundancy is false.
        /// </summary>
        PrimaryPowerSetting _primaryPowerSetting;
        SolmetorNA _na;
        InputImage _input;
        OutputImage _output;
        int _tempControllerChannel;

        public override string Name
        {
            get => _name;
            set
            {
                // Set returns true only when the value actually changed, so the derived names are
                // re-announced only then.
                if (Set(ref _name, value))
                {
                    RaisePropertyChanged(nameof(BaseName));
                    RaisePropertyChanged(nameof(DisplayName));
                }
            }
        }
        [JsonIgnore]
        public override string BaseName
        {
            get
            {
                // Appends the attribute tag when there is one, so a module named "X" with the
                // attribute "[PRI]" gives "X [PRI]".
                string baseName = Name;
                string attr = Attribute;
                if (!String.IsNullOrEmpty(attr))
                    baseName += " " + attr;

                return baseName;
            }
        }
        [JsonIgnore]
        public override string DisplayName
        {
            get
            {
                // The index is null when the module has no NA, which leaves the plain Name. It is
                // " - " for a non-ID module, whose Slot is -1. Otherwise it is the slot in two
                // digits, so slot 3 gives "03: X [PRI]".
                string index = NA != null ? Slot != -1 ? $"{Slot:D2}" : " - " : null;
                if (index != null)
                    return ModuleUtility.ToFormattedString($"{index}: {BaseName}", CompatibleRevision);

                return ModuleUtility.ToFormattedString(Name, CompatibleRevision);
            }
        }

        [JsonIgnore]
        public string Attribute
        {
            get
            {
                // Collects tags from the variable data size description, primary power and non-ID
                // type. With PRI and Non-ID this gives "[PRI, Non-ID]", and with no tags it
                // returns null, so BaseName adds nothing.
                var attrList = new List<string>();

                if (IODataSize is IVariableDataSize dataSize)
                    attrList.Add(dataSize.Description);

                // This can only match when power redundancy is allowed, because otherwise the
                // getter returns Invalid.
                if (PrimaryPowerSetting == PrimaryPowerSetting.Set)
                    attrList.Add("PRI");

                if (NonIDType)
                    attrList.Add("Non-ID");

                if (!attrList.Any())
                    return null;

                return $"[{string.Join(", ", attrList)}]";
            }
        }

        [JsonProperty(Order = 1000, IsReference = false)]
        public IDataSize IODataSize { get => _ioDataSize;
            // The private setter is used by the constructor and by deserialization, and it
            // registers this module as the owner of the data size through IDataSizeInternal.
            private set
            {
                _ioDataSize = value;
                (IODataSize as IDataSizeInternal).IO = this;
            }
        }
        [JsonIgnore]
        public ComponentSlot ComponentSlot
        {
            get;
        }
        [JsonProperty(Order = 3000)]
        public IComponent[] Components
        {
            // Serializes the slot's contents as an array; the setter clears the slot and refills
            // it in order.
            get => ComponentSlot.ToArray();
            private set
            {
                ComponentSlot.Clear();
                foreach (var item in value)
                {
                    ComponentSlot.Add(item);
                }
            }
        }

        [JsonProperty(Order = 1000)]
        public ModuleAlignment ModuleAlignment { get; }
        [JsonProperty(Order = 1000)]
        public bool NonIDType { get; }
        [JsonProperty(Order = 1000)]
        public bool FieldPowerFreeNext { get; }
        [JsonProperty(Order = 1000)]
        public bool FieldPowerCutoffBefore { get; }
        public int TempControllerChannel { get => _tempControllerChannel;
            private set
            {
                _tempControllerChannel = value;
                // After the channel changes, each temperature controller component in the slot
                // gets a DisplayName change notification so bound views read it again.
                foreach (var item in ComponentSlot.OfType<TempControllerComponent>())
                {
                    item.RaisePropertyChanged(nameof(DisplayName));
                }
            }
        }
        [JsonIgnore]
        public PrimaryPowerSetting PrimaryPowerSetting
        {
            // Returns Invalid whenever redundancy is not allowed, whatever value was stored.
            get => AllowPowerRedundancy ? _primaryPowerSetting : PrimaryPowerSetting.Invalid;
            set
            {
                if (Set(ref _primaryPowerSetting, value))
                {

                    // Primary power changes the NA's power layout, so the NA is asked to recompute
                    // before the name notifications go out.
                    NA?.UpdateConfiguration();
                    RaisePropertyChanged(nameof(BaseName));
                    RaisePropertyChanged(nameof(Attribute));
                    RaisePropertyChanged(nameof(DisplayName));
                }
            }
        }
        [JsonIgnore]
        public bool ProcessImageLogging
        {
            // Backed by ProcessImageLoggingProperty; the setter raises a change notification even
            // when the value is unchanged.
            get => ProcessImageLoggingProperty.RawValue;
            set
            {
                ProcessImageLoggingProperty.RawValue = value;
                RaisePropertyChanged(nameof(ProcessImageLogging));
            }
        }
        [JsonIgnore]
        public ProcessImageLogger ProcessImageLogger { get; internal set; }

        [JsonIgnore]
        public IODeviceType Type => (IODeviceType)(DeviceID & 0xF000);
        [JsonIgnore]
        public bool IsPowerExpansionIO => !NonIDType && PowerExpansion > 0;
        [JsonIgnore]
        public bool? IsPrimaryPower
        {
            get
            {
                if (!AllowPowerRedundancy)
                    return null;

                return PrimaryPowerSetting == PrimaryPowerSetting.Set;
            }
        }
        /// <summary>
        /// Each status flag is false when there is no NA or no project.
        /// </summary>
        public override bool IsSynchronizing => NA?.Project?.IsSynchronizing == true;
        public override bool IsMonitoring => NA?.Project?.IsMonitoring == true;
        public override bool IsCommunicating => NA?.Project?.IsCommunicating == true;
        /// <summary>
        /// Non-ID modules can never communicate.
        /// </summary>
        public override bool CanCommunicate => !NonIDType && NA?.CanCommunicate == true;
        [JsonIgnore]
        public int Slot
        {
            get
            {
                if (NA != null && !NonIDType)
                {
                    var index = NA.IOExpansionSlot.IndexOf(this);
                    // Counts only ID-type modules. For the list [A, N (non-ID), B], B is at index
                    // 2 with one non-ID module before it, so its slot is 2 - 1 + 1 = 2.
                    return index - NA.IOExpansionSlot.Take(index).Where(x => x.NonIDType).Count() + 1;
                }

                return -1;
            }
        }
        [JsonIgnore]
        public SolmetorNA NA { get => _na;
            internal set
            {
                // Slot and DisplayName depend on NA, so both are re-announced when it changes.
                if(Set(ref _na, value))
                {
                    UpdateSlot();
                }
            }
        }
        [JsonIgnore]
        public override int InputLength => IODataSize.InputLength;
        [JsonIgnore]
        public override int OutputLength => IODataSize.OutputLength;
        [JsonProperty(Order = 2000)]
        public FieldPower FieldPower => FieldPowerProperty.RawValue;
        [JsonProperty(Order = 2000)]
        public int PowerExpansion => PowerExpansionProperty.RawValue;
        /// <summary>
        /// DefaultValueHandling.Include writes the flag even when it is false and the serializer
        /// settings would leave out default values.
        /// </summary>
        [JsonProperty(Order = 2000, DefaultValueHandling = DefaultValueHandling.Include)]
        public bool AllowPowerRedundancy { get; }
        [JsonIgnore]
        public IODataSizeProperty IODataSizeProperty { get; }
        /// <summary>
        /// Falls back to the default size property when the module has no parameters.
        /// </summary>
        [JsonIgnore]
        public ParameterSizeProperty ParameterSizeProperty => Parameters?.ParameterSizeProperty ?? ParameterSizeProperty.Default;
        [JsonIgnore]
        public FieldPowerProperty FieldPowerProperty { get; }
        [JsonIgnore]
        public PowerExpansionProperty PowerExpansionProperty { get; }
        [JsonIgnore]
        public ProcessImageLoggingProperty ProcessImageLoggingProperty { get; }

        [JsonProperty(Order = 3000)]
        public InputImage Input
        {
            get => _input;
            internal set
            {
                // Clears the old image's back-reference before attaching the new one, so a
                // replaced image no longer points at this module.
                if(_input != null)
                    _input.IO = null;
                _input = value;
                if(_input != null)
                    _input.IO = this;
            }
        }

        [JsonProperty(Order = 3000)]
        public OutputImage Output
        {
            get => _output;
            internal set
            {
                if (_output != null)
                    _output.IO = null;
                _output = value;
                if (_output != null)
                    _output.IO = this;
            }
        }

        [JsonProperty(Order = 3000)]
        public IOParameter Parameters { get; set; }

        public override IEnumerable<ISpecParam> Properties
        {
            get
            {
                // The list is built once on first access and the same instance is returned after
                // that.
                if (_properties == null)
                {
                    _properties = new List<ISpecParam>()
                    {
                        ModelNameProperty,
                        ModuleSizeProperty,
                        FieldPowerProperty,
                        PowerExpansionProperty,
                        IOPowerDissipationProperty
                    };
                }
                return _properties;
            }
        }

        public SolmetorIO(string modelName, ushort deviceID, string series, Revision firmwareVersion, string image, Dimension moduleSize, string caution,
            IDataSize ioDataSize, FieldPower fieldPower, int powerExpansion, int ioPowerDissipation, bool allowPowerRedundancy, bool nonIDType,
            bool fieldPowerFreeNext, bool fieldPowerCutoffBefore, ModuleAlignment moduleAlignment = ModuleAlignment.Bottom)
            : base(modelName, deviceID, series, firmwareVersion, image, moduleSize, caution, ioPowerDissipation)
        {
            // IODataSize must be set first, because the process images are built from it.
            IODataSize = ioDataSize ?? throw new ArgumentNullException(nameof(ioDataSize));
            ModuleAlignment = moduleAlignment;
            AllowPowerRedundancy = allowPowerRedundancy;
            NonIDType = nonIDType;
            FieldPowerFreeNext = fieldPowerFreeNext;
            FieldPowerCutoffBefore = fieldPowerCutoffBefore;

            ComponentSlot = new ComponentSlot(this);

            Input = IODataSize.BuildInput();
            Output = IODataSize.BuildOutput();

            IODataSizeProperty = new IODataSizeProperty(ioDataSize);
            FieldPowerProperty = new FieldPowerProperty(fieldPower);
            PowerExpansionProperty = new PowerExpansionProperty(powerExpansion);
            ProcessImageLoggingProperty = new ProcessImageLoggingProperty(false);
        }

        /// <summary>
        /// Slot and DisplayName are computed on read, so this method only raises their change
        /// notifications.
        /// </summary>
        internal void UpdateSlot()
        {
            RaisePropertyChanged(nameof(Slot));
            RaisePropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// Works out this module's supply and dissipation totals from the values carried over from
        /// the previous module. It also records its redundancy status and updates two validation
        /// flags. totalPowerModule and skipCheckRedundancy are ref values that carry state from one
        /// call to the next.
        /// </summary>
        internal void UpdatePower(bool isolated, int beforePowerDissipation, int beforePowerSupply, 
            int beforeFieldPower, ref int totalPowerModule, ref bool skipCheckRedundancy, List<PowerStatus> powerCombinations)
        {
            bool isPowerExpansion = PowerExpansion > 0;

            // An isolated power expansion module starts the supply and dissipation chain again
            // from zero.
            if (isolated && isPowerExpansion)
            {
                beforePowerSupply = 0;
                beforePowerDissipation = 0;
            }

            if (!skipCheckRedundancy && !isolated && AllowPowerRedundancy)
            {
                bool twoPrimaryFound = false;

                // The result is null when there is no next module or the next module does not
                // allow redundancy, and then no pair is formed.
                var next = NA?.IOExpansionSlot.GetNextItem(this)?.IsPrimaryPower;
                // A redundant pair is this module and the next with opposite primary flags. In
                // that case this module's expansion supply is not added, and the next call skips
                // the check.
                if((IsPrimaryPower == true && next == false) || (IsPrimaryPower == false && next == true))
                {
                    twoPrimaryFound = true;
                }

                if (twoPrimaryFound)
                {
                    isPowerExpansion = false;
                    skipCheckRedundancy = true;
                    powerCombinations.Add(PowerStatus.Redundancy);
                }
                else
                {
                    if (IsPrimaryPower == true)
                        powerCombinations.Add(PowerStatus.Primary);
                    else if(IsPrimaryPower == false)
                        powerCombinations.Add(PowerStatus.Expansion);
                }
            }
            else
            {
                // Resetting the flag here means a detected pair suppresses the check for exactly
                // one following module.
                skipCheckRedundancy = false;
            }

            // For example, a previous supply of 10 plus a PowerExpansion of 5 gives 15, and the
            // power module count goes up by one.
            TotalPowerSupply = beforePowerSupply;
            if (isPowerExpansion)
            {
                TotalPowerSupply += PowerExpansion;
                totalPowerModule++;
            }

            CurPowerDissipation = beforePowerDissipation + IOPowerDissipation;

            var validationCodes = ValidationError;

            // When the NA cuts off field power after itself, the first ID module must declare
            // FieldPowerCutoffBefore. Slot 1 implies NA is set, so NA is not null here.
            if(Slot == 1 && NA.FieldPowerCutoffNext == true && FieldPowerCutoffBefore == false)
            {
                validationCodes |= IOValidationCodes.InvalidFirstDistributor;
            }
            else
            {
                validationCodes &= ~IOValidationCodes.InvalidFirstDistributor;
            }

            // A beforeFieldPower of -1 means there is no earlier field power, so nothing is
            // compared. A previous 24 followed by this module's 5 with no cutoff raises the flag.
            if (FieldPower.Voltage > 0 && FieldPowerCutoffBefore == false &&
                FieldPower.Voltage != beforeFieldPower && beforeFieldPower != -1)
            {
                validationCodes |= IOValidationCodes.InvalidFieldPowerAction;
            }
            else
            {
                validationCodes &= ~IOValidationCodes.InvalidFieldPowerAction;
            }

            // Only these two flags change; all other bits of ValidationError are kept.
            ValidationError = validationCodes;
        }

        ///<inheritdoc/>
        public override void Init()
        {
            Parameters?.Init();
            IODataSize.Init();
            Output?.Init();
            ComponentSlot?.Init();
        }

        ///<inheritdoc/>
        public override void SetCommPort(ICommPort commPort)
        {
            CommPort = commPort;
            if (Parameters != null)
            {
                if (commPort != null)
                {
                    // Each slot is offset by 32 registers from 0x2011, so slot 1 reads at 0x2011
                    // and slot 3 reads at 0x2011 + 64 = 0x2051.
                    var offsetAddr = 32 * (Slot - 1);

                    Parameters.CommPort = commPort;
                    Parameters.CommInfo = new ModbusCommInfo((ushort)(0x2011 + offsetAddr), (ushort)Parameters.Length);
                }
                else
                {
                    // A null port also clears the comm info, so the parameters are left with no
                    // address.
                    Parameters.CommPort = null;
                    Parameters.CommInfo = null;
                }
            }

            if(Components != null)
            {
                foreach (var item in Components)
                {
                    // Each component gets the same port, including null.
                    item.SetCommPorts(commPort);
                }
            }
        }

        /// <summary>
        /// Get a deep copy of this IO.
        /// </summary>
        /// <returns></returns>
        public SolmetorIO Clone()
        {
            // The JSON copy leaves out the members below, so they are copied over by reference
            // afterwards, and Init then runs on the finished clone.
            var clone = JsonUtility.DeepCopy(this);
            clone.OnlineDocURL = OnlineDocURL;
            clone.SpecFileInfo = this.SpecFileInfo;
            clone.RepositoryValue = RepositoryValue;
            clone.Init();
            return clone;
        }

        ///<inheritdoc/>
        public override void Localize(ILocalizeConverter converter)
        {
            base.Localize(converter);
            Input?.Localize(converter);
            Output?.Localize(converter);
            Parameters?.Localize(converter);

            if(Components != null)
            {
                foreach (var item in Components)
                {
                    // Null entries in the component array are skipped.
                    if (item == null)
                        continue;

                    item.Localize(converter);
                }
            }
        }

        /// <summary>
        /// The parameters hold values read from the device, until SetParameterOffline.
        /// </summary>
        public bool IsEditing => Parameters?.IsOnline == true;

        ///<inheritdoc/>
        public override void SetParameterOffline()
        {
            // Only the online flag is cleared; the parameter values stay as they are.
            if (Parameters != null)
                Parameters.IsOnline = false;
        }

        ///<inheritdoc/>
        public override void SetProcessImageOffline()
        {
            if (Input != null)
                Input.IsOnline = false;
            if (Output != null)
                Output.IsOnline = false;
        }

        ///<inheritdoc/>
        public override void SetOffline()
        {
            SetParameterOffline();
            SetProcessImageOffline();
        }

        internal void ApplyConfigurator(IOConfigurator configurator)
        {
            // Takes values the configurator has already computed. TempControllerChannel goes
            // through its setter so the components are notified. Unlike UpdatePower, this replaces
            // ValidationError as a whole.
            CurPowerDissipation = configurator.PowerDissipation;
            TotalPowerSupply = configurator.TotalPowerSupply;
            TotalPowerDissipation = configurator.TotalPowerDissipation;
            TempControllerChannel = configurator.TempControllerChannel;

            if(Input != null)
            {
                Input.Address = configurator.InputAddress;
                Input.AddressList = configurator.InputAddresses;
            }

            if (Output != null)
            {
                Output.Address = configurator.OutputAddress;
                Output.AddressList = configurator.OutputAddresses;
            }

            ValidationError = configurator.ValidationError;
        }

        public override async Task ParameterWriteAsync(CancellationToken cancelToken)
        {
            // Non-ID modules and modules without parameters are skipped without any device access.
            if (NonIDType == false)
            {
                if (Parameters != null)
                    await Parameters.WriteAsync(cancelToken, true);
            }
        }

        public override async Task ParameterReadAsync(CancellationToken cancelToken)
        {
            if (NonIDType == false)
            {
                if (Parameters != null)
                    await Parameters.ReadAsync(cancelToken);
            }
        }

        public override async Task ParameterCopyOnlineValueAsync(bool isCommunicating, CancellationToken cancelToken)
        {
            if (NonIDType == false && Parameters != null)
            {
                // I/O Size同期で値が書き換わるためオンラインの値は取得しておく
                await ParameterReadAsync(cancelToken);

                // Editable parameters always take the online value. The I/O size parameter takes
                // it only when the project is not communicating.
                foreach (var item in Parameters.Children.Cast<ICommParam>())
                {
                    if (item != null)
                    {
                        if(item.IsEditable || (!isCommunicating && item is IOSizeParam))
                        {
                            item.SetProjectRawValue(item.OnlineRawValue);
                        }
                    }
                }

                if (!isCommunicating)
                {
                    // Return to Online Value then Update
                    if (IODataSize is IVariableDataSize dataSize)
                    {
                        // The data size is recalculated from the I/O size value just copied, and
                        // the old description is passed to the update callback so listeners can
                        // compare the two.
                        var oldValue = dataSize.Description;
                        dataSize.Update();

                        dataSize.InvokeUpdatedAction(oldValue);
                    }
                }
            }
        }

        ///<inheritdoc/>
        public override IEnumerable<IParam> GetParameters()
        {
            // Returns null when the module has no parameters.
            return Parameters?.Children;
        }
    }
}
