/*
 * Modbus port over TCP that pairs a TcpClient with the shared ModbusTcpProtocol instance and a
 * slave address.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    public class ModbusTcpCommPort : ModbusCommPort<ModbusTcpProtocol, TcpClient>
    {
        public ModbusTcpCommPort(TcpClient client, byte slaveAddress) : base(ModbusTcpProtocol.This, client, slaveAddress)
        {
        }
    }
}
