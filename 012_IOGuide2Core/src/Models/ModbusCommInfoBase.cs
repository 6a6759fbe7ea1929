/*
 * Modbus addressing records: an address and byte length plus the function codes used to read and
 * write them. The diagnostics variant stores a sub-function code in the address slot and uses the
 * Diagnostics code for both directions. Clone builds a new record of the same kind at another
 * address and length.
 */
using Common.SolmetorParam.CommInfos;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public abstract class ModbusCommInfoBase : IModbusCommInfo
  {
    [JsonIgnore]
    public abstract ModbusFunctionCode ReadFunctionCode { get; }

    [JsonIgnore]
    public abstract ModbusFunctionCode WriteFunctionCode { get; }

    public abstract IModbusCommInfo Clone(ushort address, ushort length);

    /// <summary>
    /// Serialized through the hex converter rather than as a plain number.
    /// </summary>
    [JsonConverter(typeof(UShortHexJsonConverter))]
    public ushort Address { get; }

    public ushort Length { get; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool WordSwap { get; }

    [JsonIgnore]
    public ushort WordLength => (ushort)(Length == 0 ? 0 : Length % 2 == 1 ? (Length + 1) / 2 : Length / 2);

    public ModbusCommInfoBase(ushort address, ushort length)
    {
      Address = address;
      Length = length;
    }

    public override string ToString() => $"Address: 0x{Address:X4}, Length: {Length}";
  }

  public class ModbusDiagCommInfo : ModbusCommInfoBase
  {
    public override ModbusFunctionCode ReadFunctionCode => ModbusFunctionCode.Diagnostics;

    public override ModbusFunctionCode WriteFunctionCode => ModbusFunctionCode.Diagnostics;

    /// <summary>
    /// The sub-function code is carried in Address, so ToString prints it as the hex address.
    /// </summary>
    public ModbusDiagCommInfo(ushort subFunctionCode, ushort length) : base(subFunctionCode, length) { }

    public override IModbusCommInfo Clone(ushort address, ushort length) => new ModbusDiagCommInfo(address, length);
  }
}
