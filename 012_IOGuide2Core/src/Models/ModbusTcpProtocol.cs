/*
 * Supplies one shared TCP protocol object, created on first use of This. It wraps each request
 * message in a TCP packet with the next transaction ID and protocol ID 0.
 */
namespace IOGuide2.Core.Models
{
    public class ModbusTcpProtocol : ModbusProtocol<ModbusTcpPacket>
    {
        #region Static Fields..
        private static ModbusTcpProtocol s_instance = null;
        /// <summary>
        /// Shared by every request built through this class. The post-increment hands out 0 first,
        /// and in the default unchecked context the value wraps back to 0 after 65535.
        /// </summary>
        private static ushort s_transactionID = 0;
        #endregion
        #region Static Methods..
        public static ModbusTcpProtocol This => s_instance ?? (s_instance = new ModbusTcpProtocol());
        #endregion
        public const int MAX_PDU_LENGTH = 253;

        private ModbusTcpProtocol() { }
       
        public override ModbusTcpPacket GetRequestPacket(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[] data = null)
        {
            return new ModbusTcpPacket(s_transactionID++, 0, GetRequestMessage(slaveAddress, functionCode, commInfo, data));
        }
    }
}
