/*
 * Models one temperature-controller channel as a tree of Modbus-addressed parameters grouped into
 * categories: auto tuning, status, PID, alarm, sensor and temperature, special control, PID
 * control and lock. The constructor gives each addressable parameter a base register in its Tag,
 * links the temperature-type bit to the units of temperature-valued parameters, and builds one
 * command provider per tagged parameter under Parameters. SetCommPorts has to run before any
 * device traffic, because it turns each base Tag into a per-channel CommInfo using the series
 * address offset and also builds the channel-activate and PID-write addresses. Bulk writes and
 * pulls mark everything offline first and then walk CommandProviders in order. Single reads and
 * writes go through static helpers that hand the operation to TaskUtility.RetryAsync with a count
 * of 3 and a ModbusException test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.SolmetorParam;
using Common.SolmetorParam.BitMasks;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.StructEntryInfos;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;
using IOGuide2.Core.Converters;
using Newtonsoft.Json;
using Enumerations = Common.SolmetorParam.Enumerations;

namespace IOGuide2.Core.Models
{
  /// <summary>
  /// Each Tag holds only a base address; the register actually used is that base plus the series
  /// offset, applied in SetCommPort.
  /// </summary>
  public class TempControllerComponent : Component
  {
    /// <summary>
    /// Run/stop byte placed second in the four-byte PID frames built by SetPIDRunStateAsync and
    /// SavePIDRunStateAsync, and decoded through _pidStatusEnumSet.
    /// </summary>
    public const byte PIDStop = 0;
    public const byte PIDRunning = 1;

    /// <summary>
    /// Values SetLockAsync writes to ParameterLockParam; the constructor starts that parameter at
    /// ParameterUnlock.
    /// </summary>
    public const ushort ParameterUnlock = 0;
    public const ushort ParameterLock = 1;

    /// <summary>
    /// TuningControlParam is created read-only with AutoTuningStop as its initial value.
    /// </summary>
    public const ushort AutoTuningStop = 0;
    public const ushort AutoTuningRun = 1;

    /// <summary>
    /// The Celsius and Fahrenheit strings are swapped into the temperature-valued parameters by the
    /// two temperature-type handlers.
    /// </summary>
    private const string SecondsUnit = "s";
    private const string CelsiusUnit = "°C";
    private const string FahrenheitUnit = "°F";
    private const string PercentageUnit = "%";

    /// <summary>
    /// The validator texts below pair raw values with one-decimal readings at a 0.1 step (raw 25000
    /// with 2500.0ºC), which is how _zeroPointOneConverter is used; _x10Converter is used only by
    /// RateTimeParam.
    /// </summary>
    private static readonly ResolutionConverter _x10Converter = new ResolutionConverter(0, 10f);
    private static readonly ResolutionConverter _zeroPointOneConverter = new ResolutionConverter(1, 0.1f);

    /// <summary>
    /// Shared by PIDStatusParam and PIDStatusEEPROMParam.
    /// </summary>
    private static readonly EnumSet<byte> _pidStatusEnumSet = new EnumSet<byte>
    {
      {PIDStop, "Stop"},
      {PIDRunning, "Run"},
    };

    /// <summary>
    /// Backs TuningPointParam, whose initial value is 1.
    /// </summary>
    private static readonly EnumSet<ushort> _tuningPointEnumSet = new EnumSet<ushort>
    {
      {0, "SV's 100%"},
      {1, "SV's 80%"},
    };

    /// <summary>
    /// Backs TuningPIDParam, whose initial value is 2.
    /// </summary>
    private static readonly EnumSet<ushort> _tuningPIDEnumSet = new EnumSet<ushort>
    {
      {0, "PID"},
      {1, "P"},
      {2, "PI"},
      {3, "PD"},
    };

    /// <summary>
    /// Alarm function codes 0 to 13 for AlarmFunctionParam; codes 8 to 13 repeat the conditions of
    /// 2 to 7 with "Open" added as a further trigger.
    /// </summary>
    private static readonly EnumSet<ushort> _alarmFunctionEnumSet = new EnumSet<ushort>
    {
      {0, "No Alarm"},
      {1, "Open"},
      {2, "Pv >= (Sv + Dv)"},
      {3, "Pv <= (Sv - Dv)"},
      {4, "Pv <= (Sv - Dv) or Pv >= (Sv + Dv)"},
      {5, "(Sv - Dv) <= Pv <= (Sv + Dv)"},
      {6, "Pv >= Hi"},
      {7, "Pv <= Lo"},
      {8, "Open or Pv >= (Sv + Dv)"},
      {9, "Open or Pv <= (Sv - Dv)"},
      {10, "Open or Pv <= (Sv - Dv) or Pv >= (Sv + Dv)"},
      {11, "Open or (Sv - Dv) <= PV <= (Sv + Dv)"},
      {12, "Open or Pv >= Hi"},
      {13, "Open or Pv <= Lo"},
    };

    /// <summary>
    /// Codes 128 to 131 are codes 0 to 3 with bit 7 (0x80) set, so the low two bits keep the same
    /// latch/standby meaning in both groups.
    /// </summary>
    private static readonly EnumSet<ushort> _alarmOptionEnumSet = new EnumSet<ushort>
    {
      {0, "Normal: No Latch"},
      {1, "Normal: Standby"},
      {2, "Normal: Latch"},
      {3, "Normal: Standby & Latch"},
      {128, "Inverted: No Latch"},
      {129, "Inverted: Standby"},
      {130, "Inverted: Latch"},
      {131, "Inverted: Standby & Latch"},
    };

    /// <summary>
    /// Index 0 is Celsius and 1 is Fahrenheit, but the handlers treat every nonzero raw value as
    /// Fahrenheit.
    /// </summary>
    private static readonly EnumSet<byte> _temperatureTypeEnumSet = new EnumSet<byte>
    {
      {0, CelsiusUnit},
      {1, FahrenheitUnit},
    };
    /// <summary>
    /// Labels for bit 1 of TemperatureSettingsParam.
    /// </summary>
    private static readonly EnumSet<byte> _cjcEnumSet = new EnumSet<byte>
    {
      {0, "Enable"},
      {1, "Disable"},
    };
    /// <summary>
    /// Labels for bit 4 of TemperatureSettingsParam.
    /// </summary>
    private static readonly EnumSet<byte> _filterTypeEnumSet = new EnumSet<byte>
    {
      {0, "Normal Filter"},
      {1, "Enhanced Filter"},
    };

    /// <summary>
    /// Labels for ProcessOutputOnAlarmParam.
    /// </summary>
    private static readonly EnumSet<ushort> _alarmProcessOutEnumSet = new EnumSet<ushort>
    {
      {0, "Normal"},
      {1, "Off"},
    };

    /// <summary>
    /// Labels for the PV Overrun bit under ExtendedControlParam.
    /// </summary>
    private static readonly EnumSet<byte> _pvOverrunEnumSet = new EnumSet<byte>
    {
      {0, "Enable"},
      {1, "Disable"},
    };

    /// <summary>
    /// Temperature-valued parameters whose online and project units follow the temperature-type
    /// bit; filled in the constructor and walked by both temperature-type handlers.
    /// </summary>
    private readonly List<ICommParam> _tempTypeDependecyProperties;

    /// <summary>
    /// Supplied by the caller (null is rejected), attached to SensorTypeParam and localized in
    /// Localize.
    /// </summary>
    public EnumSet<ushort> SensorTypeEnumSet { get; }

    /// <summary>
    /// With an IO, TempControllerChannel 3 and IO.TempControllerChannel 8, the result is "Ch03:
    /// Name (#12)"; without an IO only Name is shown.
    /// </summary>
    public override string DisplayName
    {
      get
      {
        return IO == null
          ? Name
          : $"Ch{TempControllerChannel:D2}: {Name} (#{CalculatedTempControllerChannel})";
      }
    }

    /// <summary>
    /// One-based number: the IO's channel base plus this zero-based channel plus one, so 8 + 3
    /// gives 12, and with no IO it is 1. ActivateChannel writes this value to the device.
    /// </summary>
    public ushort CalculatedTempControllerChannel
    {
      get { return (ushort)((IO == null ? 0 : (IO.TempControllerChannel + TempControllerChannel)) + 1); }
    }

    /// <summary>
    /// This is the only member here marked for JSON; every parameter property in this class carries
    /// JsonIgnore.
    /// </summary>
    [JsonProperty]
    public int TempControllerChannel { get; } // Zero-based value.

    /// <summary>
    /// This category is never added to Parameters, so its children get no command provider; they
    /// reach SetCommPorts and ResetToDefault only through AllCommmParameters.
    /// </summary>
    [JsonIgnore]
    public CategoryParam AutoTuningSettings { get; }

    #region AutoTuningSettings
    [JsonIgnore]
    public UShortCommParam TuningControlParam { get; }
    [JsonIgnore]
    public UShortCommParam TuningPIDParam { get; }
    [JsonIgnore]
    public UShortCommParam TuningPointParam { get; }

    #endregion

    #region Status
    /// <summary>
    /// Each status child is decoded from StatusParam's 8-byte block through its StructEntryInfo
    /// rather than through a Tag of its own.
    /// </summary>
    [JsonIgnore]
    public ByteCommParam ReadyStatusParam { get; }
    [JsonIgnore]
    public ByteCommParam SensorErrorStatusParam { get; }
    [JsonIgnore]
    public ByteCommParam AlarmOutStatusParam { get; }
    [JsonIgnore]
    public ByteCommParam ProcessOutStatusParam { get; }
    [JsonIgnore]
    public ByteCommParam AutoTuningStatusParam { get; }
    [JsonIgnore]
    public ShortCommParam SetValueStatusParam { get; }
    [JsonIgnore]
    public ShortCommParam PresentValueStatusParam { get; }
    [JsonIgnore]
    public ShortCommParam ControlValueStatusParam { get; }
    #endregion

    /// <summary>
    /// PIDSettings, AlarmSettings, the sensor category and SpecialControl are the only categories
    /// added to Parameters, so only their tagged children become CommandParams.
    /// </summary>
    [JsonIgnore]
    public CategoryParam PIDSettings { get; }

    #region PIDSettings
    [JsonIgnore]
    public ShortCommParam SetValueParam { get; }
    [JsonIgnore]
    public ShortCommParam ProportionalBandParam { get; }
    [JsonIgnore]
    public ShortCommParam IntegralTimeParam { get; }
    [JsonIgnore]
    public ShortCommParam DerivativeTimeParam { get; }
    [JsonIgnore]
    public UShortCommParam ControlCycleTimeParam { get; }
    [JsonIgnore]
    public ShortCommParam ManualResetParam { get; }
    [JsonIgnore]
    public UShortCommParam HysteresisParam { get; }
    [JsonIgnore]
    public UShortCommParam OPHighLimitParam { get; }
    #endregion

    [JsonIgnore]
    public CategoryParam AlarmSettings { get; }

    #region AlarmSettings
    [JsonIgnore]
    public ShortCommParam AlarmLowParam { get; }
    [JsonIgnore]
    public ShortCommParam AlarmHighParam { get; }
    [JsonIgnore]
    public UShortCommParam AlarmDeviationParam { get; }
    [JsonIgnore]
    public UShortCommParam AlarmFunctionParam { get; }
    [JsonIgnore]
    public UShortCommParam AlarmOptionParam { get; }
    [JsonIgnore]
    public UShortCommParam ProcessOutputOnAlarmParam { get; }
    [JsonIgnore]
    public ByteArrayCommParam StandbyTimeParam { get; }
    [JsonIgnore]
    public ByteArrayCommParam AlarmDelayTimeParam { get; }
    #endregion

    [JsonIgnore]
    public CategoryParam SensorTemperatureSettings { get; }

    #region SensorTemperatureSettings
    [JsonIgnore]
    public UShortCommParam SensorTypeParam { get; }
    [JsonIgnore]
    public ByteArrayCommParam TemperatureSettingsParam { get; }
    [JsonIgnore]
    public ShortCommParam TemperatureOffsetParam { get; }
    [JsonIgnore]
    public UShortCommParam PVFilterStrengthParam { get; }
    #endregion

    /// <summary>
    /// Not placed in any category; it is addressed only through AllCommmParameters and written by
    /// SetLockAsync.
    /// </summary>
    [JsonIgnore]
    public UShortCommParam ParameterLockParam { get; }

    /// <summary>
    /// Read-only two-byte block at base 0x4180; PID run changes are instead written as four bytes
    /// through PIDWriteCommInfo, which uses the same base register.
    /// </summary>
    [JsonIgnore]
    public ByteArrayCommParam PIDControlParam { get; }

    #region PIDControl
    [JsonIgnore]
    public ByteCommParam PIDStatusParam { get; }
    [JsonIgnore]
    public ByteCommParam PIDStatusEEPROMParam { get; }
    #endregion

    [JsonIgnore]
    public ByteArrayCommParam StatusParam { get; }

    /// <summary>
    /// Every parameter in the Parameters tree whose Tag is a ModbusCommInfo, in tree order;
    /// CommandProviders is built from this array in the same order.
    /// </summary>
    [JsonIgnore]
    public ICommParam[] CommandParams { get; }

    /// <summary>
    /// CommandParams plus the auto-tuning children, PIDControlParam, StatusParam and
    /// ParameterLockParam; this is the set that gets ports and defaults.
    /// </summary>
    [JsonIgnore]
    public ICommParam[] AllCommmParameters { get; }

    /// <summary>
    /// One provider per entry of CommandParams, in the same order, used by the bulk write and pull
    /// methods.
    /// </summary>
    [JsonIgnore]
    public List<ICommCommandProvider> CommandProviders { get; }

    /// <summary>
    /// Null until SetCommPorts runs with a port; it targets 0x400F plus the series offset and
    /// receives the channel number.
    /// </summary>
    [JsonIgnore]
    public ModbusCommInfo ActiveChCommInfo { get; private set; }

    /// <summary>
    /// Null until SetCommPorts runs with a port; it is a four-byte target at 0x4180 plus the series
    /// offset.
    /// </summary>
    [JsonIgnore]
    public ModbusCommInfo PIDWriteCommInfo { get; private set; }

    #region Special Control
    /// <summary>
    /// Rate and gap settings plus an extended-control bit block.
    /// </summary>
    [JsonIgnore]
    public CategoryParam SpecialControl { get; }

    [JsonIgnore]
    public ByteCommParam RateTemperatureParam { get; }

    [JsonIgnore]
    public ByteCommParam RateTimeParam { get; }

    [JsonIgnore]
    public UShortCommParam GapPvSvParam { get; }

    [JsonIgnore]
    public ByteArrayCommParam ExtendedControlParam { get; }
    #endregion

    /// <summary>
    /// Order matters here: SetValueStatusParam is built before SetValueParam, which copies its
    /// unit, converter and validator; the dependency list and handlers are set up after every
    /// parameter exists; CommandParams is gathered only once every category is in Parameters.
    /// </summary>
    public TempControllerComponent(int tempControllerChannel, EnumSet<ushort> sensorTypeEnumSet)
    {
      TempControllerChannel = tempControllerChannel;
      SensorTypeEnumSet = sensorTypeEnumSet ?? throw new ArgumentNullException(nameof(sensorTypeEnumSet));

      // Name and Description come from the UI string table of the LanguageManager singleton.
      Name = SingletonBase<LanguageManager>.This.UI["Model.Component.TempController.Name"];
      Description = SingletonBase<LanguageManager>.This.UI["Model.Component.TempController.Description"];

      #region AutoTuningSettings
      // Kept out of Parameters on purpose, so the tuning parameters are excluded from
      // CommandParams (see AllCommmParameters).
      AutoTuningSettings = new CategoryParam("Auto Tuning Settings", "TuningIcon");
      AutoTuningSettings.Children.Add(TuningControlParam = new UShortCommParam("Tuning Control", AutoTuningStop)
      {
        IsEditable = false,
        Tag = new ModbusCommInfo(0x4080, 2),
      });
      AutoTuningSettings.Children.Add(TuningPointParam = new UShortCommParam("Tuning Point", 1)
      {
        EnumSet = _tuningPointEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x4081, 2),
      });
      AutoTuningSettings.Children.Add(TuningPIDParam = new UShortCommParam("Tuning PID", 2)
      {
        EnumSet = _tuningPIDEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x4082, 2),
      });
      #endregion

      ParameterLockParam = new UShortCommParam("Parameter Lock/Unlock", ParameterUnlock)
      {
        Tag = new ModbusCommInfo(0x40D8, 2),
      };

      #region Status
      // Eight-byte read-only block at base 0x4071; its children below slice it through bits 0 to 4
      // of byte 6 and the shorts at offsets 0, 2 and 4.
      StatusParam = new ByteArrayCommParam("Status", new byte[8])
      {
        IsEditable = false,
        Tag = new ModbusCommInfo(0x4071, 8),
      };
      StatusParam.Children.Add(ReadyStatusParam = new ByteCommParam("Ready", 0)
      {
        IsEditable = false,
        StructEntryInfo = new StructEntryInfo(6, 1, new SingleBitMask(0)),
      });
      StatusParam.Children.Add(SensorErrorStatusParam = new ByteCommParam("Sensor Error", 0)
      {
        IsEditable = false,
        StructEntryInfo = new StructEntryInfo(6, 1, new SingleBitMask(1)),
      });
      StatusParam.Children.Add(AlarmOutStatusParam = new ByteCommParam("Alarm Output", 0)
      {
        IsEditable = false,
        StructEntryInfo = new StructEntryInfo(6, 1, new SingleBitMask(2)),
      });
      StatusParam.Children.Add(ProcessOutStatusParam = new ByteCommParam("Process Output", 0)
      {
        IsEditable = false,
        StructEntryInfo = new StructEntryInfo(6, 1, new SingleBitMask(3)),
      });
      StatusParam.Children.Add(AutoTuningStatusParam = new ByteCommParam("Auto Tuning", 0)
      {
        IsEditable = false,
        StructEntryInfo = new StructEntryInfo(6, 1, new SingleBitMask(4)),
      });
      // Its validator, converter and unit are reused by SetValueParam, so changing them here
      // changes the writable SV too.
      StatusParam.Children.Add(SetValueStatusParam = new ShortCommParam("Set Value (SV)", 0)
      {
        IsEditable = false,
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        StructEntryInfo = new StructEntryInfo(0, 2, null),
        Validator = new ShortRangeValidator(0, 25000, "0 ~ 2500.0ºC")
      });
      StatusParam.Children.Add(PresentValueStatusParam = new ShortCommParam("Present Value (PV)", 0)
      {
        IsEditable = false,
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        StructEntryInfo = new StructEntryInfo(2, 2, null),
      });
      StatusParam.Children.Add(ControlValueStatusParam = new ShortCommParam("Control Value (CV)", 0)
      {
        IsEditable = false,
        ValueUnit = PercentageUnit,
        Converter = _zeroPointOneConverter,
        StructEntryInfo = new StructEntryInfo(4, 2, null),
      });
      #endregion

      #region PIDSettings
      Parameters.Add(PIDSettings = new CategoryParam("PID Settings", "AdjustmentIcon"));
      // Shares SV's scaling and its 0 to 25000 range with the status field; the handler wired at
      // 607 mirrors each online SV read into this parameter.
      PIDSettings.Children.Add(SetValueParam = new ShortCommParam("Set Value (SV)", 0)
      {
        ValueUnit = SetValueStatusParam.ProjectValueUnit,
        Converter = SetValueStatusParam.ProjectValueConverter,
        Validator = SetValueStatusParam.Validator,
        Tag = new ModbusCommInfo(0x4041, 2),
      });
      // Default raw 50 reads as 5.0 °C through the 0.1 converter; the range is raw 0 to 10000.
      PIDSettings.Children.Add(ProportionalBandParam = new ShortCommParam("Proportional Band (PB)", 50)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new ShortRangeValidator(0, 10000, "0 ~ 1000.0ºC"),
        Tag = new ModbusCommInfo(0x4042, 2),
      });
      PIDSettings.Children.Add(IntegralTimeParam = new ShortCommParam("Integral Time (Ti)", 0)
      {
        ValueUnit = SecondsUnit,
        Validator = new ShortRangeValidator(0, 3600, "0 ~ 3600s"),
        Tag = new ModbusCommInfo(0x4043, 2),
      });
      PIDSettings.Children.Add(DerivativeTimeParam = new ShortCommParam("Derivative Time (Td)", 0)
      {
        ValueUnit = SecondsUnit,
        Validator = new ShortRangeValidator(0, 3600, "0 ~ 3600s"),
        Tag = new ModbusCommInfo(0x4044, 2),
      });
      // Whole seconds with no converter; the default is 2 s and the range is 1 to 60 s.
      PIDSettings.Children.Add(ControlCycleTimeParam = new UShortCommParam("Control Cycle Time (Tc)", 2)
      {
        ValueUnit = SecondsUnit,
        Validator = new UShortRangeValidator(1, 60, "1 ~ 60s"),
        Tag = new ModbusCommInfo(0x4045, 2),
      });
      // Default raw 500 reads as 50.0 %; the range is raw 0 to 1000.
      PIDSettings.Children.Add(ManualResetParam = new ShortCommParam("Manual Reset (MR)", 500)
      {
        ValueUnit = PercentageUnit,
        Converter = _zeroPointOneConverter,
        Validator = new ShortRangeValidator(0, 1000, "0.0 ~ 100.0%"),
        Tag = new ModbusCommInfo(0x4047, 2),
      });
      // Default raw 20 reads as 2.0 °C; the lowest allowed raw value is 10 (1.0 °C).
      PIDSettings.Children.Add(HysteresisParam = new UShortCommParam("Hysteresis (HYST)", 20)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new UShortRangeValidator(10, 10000, "1.0 ~ 1000.0ºC"),
        Tag = new ModbusCommInfo(0x4048, 2),
      });
      // Default raw 1000 reads as 100.0 %; no validator is attached.
      PIDSettings.Children.Add(OPHighLimitParam = new UShortCommParam("OP High Limit", 1000)
      {
        ValueUnit = PercentageUnit,
        Converter = _zeroPointOneConverter,
        Tag = new ModbusCommInfo(0x406E, 2),
      });
      #endregion

      #region AlarmSettings
      Parameters.Add(AlarmSettings = new CategoryParam("Alarm Settings", "AlarmIcon"));
      // Alarm Low and Alarm High share the raw range 0 to 13000 (0.0 to 1300.0 °C).
      AlarmSettings.Children.Add(AlarmLowParam = new ShortCommParam("Alarm Low", 0)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new ShortRangeValidator(0, 13000, "0.0 ~ 1300.0ºC"),
        Tag = new ModbusCommInfo(0x4049, 2),
      });
      // Default raw 2000 reads as 200.0 °C.
      AlarmSettings.Children.Add(AlarmHighParam = new ShortCommParam("Alarm High", 2000)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new ShortRangeValidator(0, 13000, "0.0 ~ 1300.0ºC"),
        Tag = new ModbusCommInfo(0x404A, 2),
      });
      // Default raw 100 reads as 10.0 °C; the range is 0 to 100.0 °C.
      AlarmSettings.Children.Add(AlarmDeviationParam = new UShortCommParam("Alarm Deviation", 100)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new UShortRangeValidator(0, 1000, "0.0 ~ 100.0ºC"),
        Tag = new ModbusCommInfo(0x404B, 2),
      });
      AlarmSettings.Children.Add(AlarmFunctionParam = new UShortCommParam("Alarm Function", 1)
      {
        EnumSet = _alarmFunctionEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x404C, 2),
      });
      AlarmSettings.Children.Add(AlarmOptionParam = new UShortCommParam("Alarm Option", 0)
      {
        EnumSet = _alarmOptionEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x404D, 2),
      });
      AlarmSettings.Children.Add(ProcessOutputOnAlarmParam = new UShortCommParam("Process Output on Alarm", 0)
      {
        EnumSet = _alarmProcessOutEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x405E, 2),
      });
      // A four-byte block whose initial bytes begin with 60; the value conversion is left to
      // TempTimeParamConverter, and the read-only Elapsed Time child reads the ushort at byte
      // offset 2.
      AlarmSettings.Children.Add(StandbyTimeParam = new ByteArrayCommParam("Standby Time", new byte[] { 60, 0, 0, 0 })
      {
        // This parameter and AlarmDelayTimeParam are the only ones given
        // TempTimeParamCommandProvider in the constructor's provider loop.
        ValueUnit = SecondsUnit,
        Converter = new TempTimeParamConverter(),
        Tag = new ModbusCommInfo(0x405C, 4),
      });
      // Has no Tag, so it is never a CommandParam; it is filled only from its parent's bytes.
      StandbyTimeParam.Children.Add(new UShortCommParam("Elapsed Time", 0)
      {
        IsEditable = false,
        ValueUnit = SecondsUnit,
        StructEntryInfo = new StructEntryInfo(2, 2, null),
      });
      // Same four-byte layout as StandbyTimeParam, starting from all-zero bytes.
      AlarmSettings.Children.Add(AlarmDelayTimeParam = new ByteArrayCommParam("Alarm Delay Time", new byte[4])
      {
        ValueUnit = SecondsUnit,
        Converter = new TempTimeParamConverter(),
        Tag = new ModbusCommInfo(0x405D, 4),
      });
      AlarmDelayTimeParam.Children.Add(new UShortCommParam("Elapsed Time", 0)
      {
        IsEditable = false,
        ValueUnit = SecondsUnit,
        StructEntryInfo = new StructEntryInfo(2, 2, null),
      });
      #endregion

      // This category is added to Parameters through a local variable.
      var sensorTemperatureSettings = new CategoryParam("Sensor & Temperature Settings", "TemperatureIcon");
      Parameters.Add(sensorTemperatureSettings);
      sensorTemperatureSettings.Children.Add(SensorTypeParam = new UShortCommParam("Sensor Type", 0)
      {
        EnumSet = SensorTypeEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        Tag = new ModbusCommInfo(0x4084, 2),
      });
      // Two-byte bitfield at base 0x4085: bit 0 is the temperature type, bit 1 cold-junction
      // compensation and bit 4 the filter type, all in byte 0.
      sensorTemperatureSettings.Children.Add(TemperatureSettingsParam = new ByteArrayCommParam("Temperature Settings", new byte[2])
      {
        Tag = new ModbusCommInfo(0x4085, 2),
      });
      // Held in a local so its value-changed events can be wired to the unit handlers once the
      // dependency list exists.
      var temperatureTypeParam = new ByteCommParam("Temperature Type", 0)
      {
        EnumSet = _temperatureTypeEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        StructEntryInfo = new StructEntryInfo(0, 1, new SingleBitMask(0))
      };
      TemperatureSettingsParam.Children.Add(temperatureTypeParam);
      TemperatureSettingsParam.Children.Add(new ByteCommParam("Cold Junction Compensation", 0)
      {
        EnumSet = _cjcEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        StructEntryInfo = new StructEntryInfo(0, 1, new SingleBitMask(1))
      });
      TemperatureSettingsParam.Children.Add(new ByteCommParam("Filter Type", 0)
      {
        EnumSet = _filterTypeEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
        StructEntryInfo = new StructEntryInfo(0, 1, new SingleBitMask(4))
      });
      // Signed raw range -1000 to 1000, read as -100.0 to 100.0 °C.
      sensorTemperatureSettings.Children.Add(TemperatureOffsetParam = new ShortCommParam("Temperature Offset", 0)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Validator = new ShortRangeValidator(-1000, 1000, "-100.0 ~ 100.0ºC"),
        Tag = new ModbusCommInfo(0x4051, 2),
      });
      // Plain raw strength 0 to 255 with no unit or converter.
      sensorTemperatureSettings.Children.Add(PVFilterStrengthParam = new UShortCommParam("PV Filter Strength", 0)
      {
        Validator = new UShortRangeValidator(0, 255, "0(lowest) ~ 255(highest)"),
        Tag = new ModbusCommInfo(0x4058, 2),
      });

      #region Special Control Settings
      Parameters.Add(SpecialControl = new CategoryParam("Special Control", "SpecialIcon"));
      // A byte parameter with a 0.1 step, so raw 25 reads as 2.5 °C.
      SpecialControl.Children.Add(RateTemperatureParam = new ByteCommParam("Rate Temperature", 0)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Tag = new ModbusCommInfo(0x4062, 2),
      });
      // Scaled by 10 with no decimals, the inverse of the 0.1 step, so raw 6 reads as 60 s; its
      // Modbus length is 1, unlike the 2 used elsewhere.
      SpecialControl.Children.Add(RateTimeParam = new ByteCommParam("Rate Time", 0)
      {
        ValueUnit = SecondsUnit,
        Converter = _x10Converter,
        Tag = new ModbusCommInfo(0x4063, 1),
      });
      // Default raw 200 reads as 20.0 °C; no validator is attached.
      SpecialControl.Children.Add(GapPvSvParam = new UShortCommParam("Gap PV, SV", 200)
      {
        ValueUnit = CelsiusUnit,
        Converter = _zeroPointOneConverter,
        Tag = new ModbusCommInfo(0x4064, 2),
      });
      // Two-byte block at base 0x4061 split into BitCommParam children, which carry no Tag of
      // their own.
      SpecialControl.Children.Add(ExtendedControlParam = new ByteArrayCommParam("Extended Control", new byte[2])
      {
        Tag = new ModbusCommInfo(0x4061, 2),
      });
      ExtendedControlParam.Children.Add(new BitCommParam("PV Overrun", 0, 0, 1)
      {
        EnumSet = _pvOverrunEnumSet,
        Representation = Enumerations.Representation.HexaDecimal,
      });
      ExtendedControlParam.Children.Add(new BitCommParam("Other Control", 0, 0, 2));
      #endregion

      #region PIDControl
      // Byte 0 bit 0 holds the PID status and byte 1 bit 0 the EEPROM-stored status; both are
      // decoded with _pidStatusEnumSet.
      PIDControlParam = new ByteArrayCommParam("PID Control", new byte[2])
      {
        IsEditable = false,
        Tag = new ModbusCommInfo(0x4180, 2),
      };
      PIDControlParam.Children.Add(PIDStatusParam = new ByteCommParam("PID Status", 0)
      {
        IsEditable = false,
        EnumSet = _pidStatusEnumSet,
        StructEntryInfo = new StructEntryInfo(0, 1, new SingleBitMask(0)),
      });
      PIDControlParam.Children.Add(PIDStatusEEPROMParam = new ByteCommParam("PID EEPROM Status", 0)
      {
        IsEditable = false,
        EnumSet = _pidStatusEnumSet,
        StructEntryInfo = new StructEntryInfo(1, 1, new SingleBitMask(0)),
      });
      #endregion


      // Only temperature-valued parameters appear here; the percent, seconds and plain parameters
      // keep their units when the temperature type changes.
      _tempTypeDependecyProperties = new List<ICommParam>
      {
        PresentValueStatusParam,
        SetValueStatusParam,
        SetValueParam,
        ProportionalBandParam,
        HysteresisParam,
        AlarmLowParam,
        AlarmHighParam,
        AlarmDeviationParam,
        TemperatureOffsetParam,
      };

      // The online and project sides are switched separately, so a device reading in °F does not
      // change the project units and vice versa.
      temperatureTypeParam.OnlineValueChanged += OnTemperatureTypeParamOnlineValueChanged;
      temperatureTypeParam.ProjectValueChanged += OnTemperatureTypeParamProjectValueChanged;
      // Feeds each SV read from the status block into SetValueParam (see the handler).
      SetValueStatusParam.OnlineValueChanged += OnSetValueStatusParamOnlineValueChanged;

      // Flattening Parameters and keeping only ModbusCommInfo tags drops the struct and bit
      // children, which are decoded from their parent's bytes.
      CommandParams = GetAllChildren(Parameters)
        .Where(x => x.Tag is ModbusCommInfo)
        .ToArray();

      CommandProviders = new List<ICommCommandProvider>();
      foreach (var commParam in CommandParams)
      {
        // The two time blocks get the time-specific provider; every other parameter gets
        // TempParamCommandProvider with its flag set to true.
        if (commParam == StandbyTimeParam || commParam == AlarmDelayTimeParam)
          CommandProviders.Add(new TempTimeParamCommandProvider(commParam));
        else
          CommandProviders.Add(new TempParamCommandProvider(commParam, true));
      }

      // CommandParams is copied and the tuning children, PIDControlParam, StatusParam and
      // ParameterLockParam are appended, so each of these is handed a port in SetCommPorts.
      AllCommmParameters = new List<ICommParam>(CommandParams.Concat(AutoTuningSettings.Children.OfType<ICommParam>()))
      {
        // 설정 명령 Parameter 외 Command Parameter들
        PIDControlParam,
        StatusParam,
        ParameterLockParam,
      }.ToArray();
    }

    /// <summary>
    /// A raw 0 selects °C and any other value selects °F, and the unit is applied to each dependent
    /// parameter's online side.
    /// </summary>
    private void OnTemperatureTypeParamOnlineValueChanged(object sender, CommParamValueChangedEventArgs args)
    {
      string unit = (byte)args.Param.OnlineRawValue == 0 ? CelsiusUnit : FahrenheitUnit;
      _tempTypeDependecyProperties.ForEach(x => x.OnlineValueUnit = unit);
    }

    /// <summary>
    /// Same rule as the online handler, applied to the project-side units.
    /// </summary>
    private void OnTemperatureTypeParamProjectValueChanged(object sender, CommParamValueChangedEventArgs args)
    {
      string unit = (byte)args.Param.ProjectRawValue == 0 ? CelsiusUnit : FahrenheitUnit;
      _tempTypeDependecyProperties.ForEach(x => x.ProjectValueUnit = unit);
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Walks AllCommmParameters and their ICommParam descendants through Flatten, so bit and struct
    /// children such as the status bits and Elapsed Time are reset along with their parents.
    /// </summary>
    public void ResetToDefault()
    {
      foreach (var iCommParam in AllCommmParameters.Flatten(x => x.Children.OfType<ICommParam>()))
      {
        iCommParam.ResetToDefault();
      }
    }

    /// <summary>
    /// IO and its NA.RepositoryValue.Series are dereferenced before commPort is checked, so they
    /// must be set even when clearing with a null port. With an offset of 0x100, the
    /// channel-activate register is 0x410F and the PID write register is 0x4280.
    /// </summary>
    public override void SetCommPorts(ICommPort commPort)
    {
      int tcAddressOffset = IO.NA.RepositoryValue.Series.TCAddressOffset;

      // A null port clears both special targets, which ActivateChannel and the PID run methods
      // depend on.
      ActiveChCommInfo = commPort != null ? new ModbusCommInfo((ushort)(0x400F + tcAddressOffset), 2) : null;

      // For TLC-1000-12 only (자동 튜닝 특수 명령어 처리)
      PIDWriteCommInfo = commPort != null ? new ModbusCommInfo((ushort)(0x4180 + tcAddressOffset), 4) : null;

      // Only the top-level entries of AllCommmParameters are passed on; their untagged children
      // need no CommInfo of their own.
      foreach (var commParam in AllCommmParameters)
      {
        SetCommPort(commParam, commPort, tcAddressOffset);
      }
    }

    /// <summary>
    /// Flattens CommandParams with their children and marks every one offline, so values are shown
    /// as offline until the following read or write changes that.
    /// </summary>
    public void SetOffline()
    {
      foreach (var commParam in GetAllChildren(CommandParams))
      {
        commParam.IsOnline = false;
      }
    }

    /// <summary>
    /// The Tag is cloned with the offset added rather than changed in place, so calling this again
    /// with another offset never adds up offsets; a base 0x4041 with offset 0x100 becomes 0x4141
    /// with the same length.
    /// </summary>
    private void SetCommPort(ICommParam commParam, ICommPort commPort, int addressOffset)
    {
      // 논리계측기의 모든 하위 Parameter들을 순회하면서 Param의 CommPort와 CommInfo 값을 설정한다.
      if (commParam.Tag is ModbusCommInfo commandInfo)
      {
        commParam.CommPort = commPort;
        commParam.CommInfo = commPort != null
          ? (ICommInfo)commandInfo.Clone((ushort)(commandInfo.Address + addressOffset), commandInfo.Length)
          : null;
      }
    }

    /// <summary>
    /// Providers are awaited one after another in CommandParams order; an exception from one ends
    /// the loop and leaves the rest unwritten.
    /// </summary>
    public async Task WriteAllParameterAsync(CancellationToken cancellationToken)
    {
      SetOffline();

      foreach (var commandProvider in CommandProviders)
      {
        await commandProvider.WriteAsync(cancellationToken, true);
      }
    }

    /// <summary>
    /// The copy of online values into project values runs only after every read has finished
    /// without throwing, so a failed pull leaves all project values untouched.
    /// </summary>
    public async Task PullOnlineValuesAsync(CancellationToken cancellationToken)
    {
      SetOffline();

      foreach (ICommCommandProvider commandProvider in CommandProviders)
        await commandProvider.ReadAsync(cancellationToken, true);

      // Project Value를 Online Value와 일치시킴.
      foreach (ICommCommandProvider commandProvider in CommandProviders)
        commandProvider.CommParam.ProjectRawValue = commandProvider.CommParam.OnlineRawValue;
    }

    /// <summary>
    /// Writes CalculatedTempControllerChannel (for example 12) to ActiveChCommInfo through the IO's
    /// port; any failure, cancellation included, is rethrown as a SolmetorException with
    /// ActivateChannelFailed.
    /// </summary>
    public async Task ActivateChannel(CancellationToken cancelToken)
    {
      try
      {
        await WriteParameterAsync(IO.CommPort, ActiveChCommInfo, CalculatedTempControllerChannel, cancelToken);
      }
      catch (Exception ex)
      {
        throw new SolmetorException(ex, TempControllerComponentCode.ActivateChannelFailed);
      }
    }

    /// <summary>
    /// Goes through the overload that first stores the value as the project value, then writes it
    /// with a read-back.
    /// </summary>
    public async Task SetLockAsync(bool isLocked, CancellationToken cancellationToken)
    {
      ushort value = isLocked ? ParameterLock : ParameterUnlock;
      await WriteParameterAsync(ParameterLockParam, value, cancellationToken);
    }

    /// <summary>
    /// Sends the four-byte frame {1, state, 0, 0} straight to PIDWriteCommInfo over
    /// PIDControlParam's port, bypassing the read-only PIDControlParam itself.
    /// </summary>
    public async Task SetPIDRunStateAsync(bool isRunning, CancellationToken cancellationToken)
    {
      var value = new byte[] { 1, isRunning ? PIDRunning : PIDStop, 0, 0 };
      await WriteParameterAsync(PIDControlParam.CommPort, PIDWriteCommInfo, value, cancellationToken);
    }

    /// <summary>
    /// 370 PID Run 특수 기능
    /// </summary>
    public async Task SavePIDRunStateAsync(bool isRunning, CancellationToken cancellationToken)
    {
      // Unlike SetPIDRunStateAsync, the flag/state pair is repeated in bytes 2 and 3, giving {1,
      // state, 1, state}.
      byte runState = isRunning ? PIDRunning : PIDStop;
      var value = new byte[] { 1, runState, 1, runState };
      await WriteParameterAsync(PIDControlParam.CommPort, PIDWriteCommInfo, value, cancellationToken);
    }

    #region Modbus Commands

    #region High-level Command
    /// <summary>
    /// Reads from a holding register address space.
    /// </summary>
    public static async Task ReadParameterAsync(ICommParam commParam, CancellationToken cancellationToken)
    {
      // The predicate passed to RetryAsync is true exactly when a ModbusException is found in the
      // exception chain.
      await TaskUtility.RetryAsync(
        () => commParam.ReadAsync(cancellationToken),
        ex => !ShouldRetryOnModbusException(ex),
        cancellationToken,
        3);
    }

    /// <summary>
    /// Writes to a holding register address space.
    /// </summary>
    public static async Task WriteParameterAsync(ICommParam commParam, CancellationToken cancellationToken, bool readAfterWrite = true)
    {
      // Same RetryAsync pattern as the read; readAfterWrite is passed on to the parameter's own
      // WriteAsync.
      await TaskUtility.RetryAsync(
        () => commParam.WriteAsync(cancellationToken, readAfterWrite),
        ex => !ShouldRetryOnModbusException(ex),
        cancellationToken,
        3);
    }
    #endregion

    #region Low-level Command
    /// <summary>
    /// Reads from a holding register address space.
    /// </summary>
    public static async Task<byte[]> ReadParameterAsync(ICommPort commPort, ICommInfo commInfo, CancellationToken cancellationToken)
    {
      // Bypasses any parameter and returns the raw bytes from the port for the given CommInfo.
      return await TaskUtility.RetryAsync(
        () => commPort.ReadAsync(commInfo, cancellationToken),
        ex => !ShouldRetryOnModbusException(ex),
        cancellationToken,
        3);
    }

    /// <summary>
    /// Writes to a holding register address space.
    /// </summary>
    public static async Task<byte[]> WriteParameterAsync(ICommPort commPort,
      ICommInfo commInfo,
      object value,
      CancellationToken cancellationToken)
    {
      // Raw write used by ActivateChannel and the PID run methods; the returned bytes come from
      // the port's WriteAsync.
      return await TaskUtility.RetryAsync(
        () => commPort.WriteAsync(commInfo, value, cancellationToken),
        ex => !ShouldRetryOnModbusException(ex),
        cancellationToken,
        3);
    }

    /// <summary>
    /// ProjectRawValue is assigned before the write, so it keeps the requested value even if the
    /// write then fails.
    /// </summary>
    public static async Task WriteParameterAsync(ICommParam commParam,
      object value,
      CancellationToken cancellationToken)
    {
      commParam.ProjectRawValue = value;
      await WriteParameterAsync(commParam, cancellationToken, true);
    }
    #endregion Low-level Command
    #endregion

    /// <summary>
    /// Flattens the given parameters together with their Children and keeps only the ICommParam
    /// ones.
    /// </summary>
    private IEnumerable<ICommParam> GetAllChildren(IEnumerable<IParam> commParams)
    {
      return commParams.Flatten(x => x.Children).OfType<ICommParam>();
    }

    /// <summary>
    /// Searches the inner exceptions for a ModbusException and returns false if one is found, true
    /// otherwise.
    /// </summary>
    private static bool ShouldRetryOnModbusException(Exception ex)
    {
      var modbusException = ExceptionUtility.FindInnerException<ModbusException>(ex);
      if (modbusException != null) return false;

      return true;
    }

    /// <summary>
    /// Keeps SetValueParam's online value in step with the SV field of every status read.
    /// </summary>
    private void OnSetValueStatusParamOnlineValueChanged(object sender, CommParamValueChangedEventArgs args)
    {
      // Online Set 값은 읽기 명령으로 전송하기 위한 것으로 Project Value는 변경하지 않습니다.
      // Project Value 변경은 AsyncProperty Setter가 담당합니다.
      SetValueParam.InternelSetOnlineRawValue(args.Param.OnlineRawValue);
    }

    /// <summary>
    /// In this override only the caller-supplied sensor-type set is localized; the static enum sets
    /// and the category names stay as they are.
    /// </summary>
    public override void Localize(ILocalizeConverter converter)
    {
      SensorTypeEnumSet.Localize(converter);
    }
  }
}
