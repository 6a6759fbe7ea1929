/*
 * Modbus port for serial lines that pairs a SerialClient with the shared ModbusRtuProtocol
 * instance and a slave address.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    public class ModbusSerialCommPort : ModbusCommPort<ModbusRtuProtocol, SerialClient>
    {
        public ModbusSerialCommPort(SerialClient client, byte slaveAddress) : base(ModbusRtuProtocol.This, client, slaveAddress)
        {
        }
    }
}
