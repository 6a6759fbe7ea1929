/*
 * Supplies the single shared RTU protocol object, created on first use of This. It wraps each
 * request message that the base class builds in an RTU packet, which adds the CRC when serialized.
 */
namespace IOGuide2.Core.Models
{
    public class ModbusRtuProtocol : ModbusProtocol<ModbusRtuPacket>
    {
        #region Static Methods..
        private static ModbusRtuProtocol s_instance = null;
        public static ModbusRtuProtocol This => s_instance ?? (s_instance = new ModbusRtuProtocol());
        #endregion
        private ModbusRtuProtocol() { }

        public override ModbusRtuPacket GetRequestPacket(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[] data = null)
        {
            return new ModbusRtuPacket(GetRequestMessage(slaveAddress, functionCode, commInfo, data));
        }
    }
}
