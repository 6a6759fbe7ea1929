/*
 * Contracts for a Modbus communication bus and for the register range each communication item
 * reads or writes.
 */
using Common.SolmetorParam.CommBus;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public interface IModbusCommBus : ICommBus
    {
        [JsonIgnore]
        CommBusType BusType { get; }
        /// <summary>
        /// Of the properties declared here, only NodeAddress is serialized; the others are
        /// JsonIgnore.
        /// </summary>
        [JsonProperty]
        byte NodeAddress { get; }
        /// <summary>
        /// 해당 Port와 관련한 parameter (ReadOnly)
        /// </summary>
        [JsonIgnore]
        ISpecParam[] Properties { get; }
        [JsonIgnore]
        string? Description { get; }

        bool Update(IModbusCommBus commBus);
        bool Validate(IModbusCommBus commBus);
        bool IsOverlapped(IModbusCommBus commBus);
        bool ValidateSerialSetting(IModbusCommBus commBus);
        IModbusCommBus DeepCopy();
    }

    public interface IModbusCommInfo : ICommInfo
    {
        /// <summary>
        /// The function codes and WordLength are excluded from JSON, while Address, Length and
        /// WordSwap carry no attribute.
        /// </summary>
        [JsonIgnore]
        ModbusFunctionCode ReadFunctionCode { get; }
        [JsonIgnore]
        ModbusFunctionCode WriteFunctionCode { get; }
        [JsonIgnore]
        ushort WordLength { get; }
        ushort Address { get; }
        ushort Length { get; }
        bool WordSwap { get; }
        /// <summary>
        /// Returns info like this one but covering the given address and length.
        /// </summary>
        IModbusCommInfo Clone(ushort address, ushort length);
    }
}
