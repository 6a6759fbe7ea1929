/*
 * Stand-in for the NModbus library, which is not served: the factory of masters over a connected TcpClient and over an
 * open SerialPort (Modbus RTU). Disposing a master closes its connection or port.
 */
using System.IO.Ports;
using System.Net.Sockets;

namespace NModbus
{
    public class ModbusFactory
    {
        public IModbusMaster CreateMaster(TcpClient client) => new ModbusMaster(new ModbusTcpTransport(client));
    }
}

namespace NModbus.Serial
{
    public static class ModbusFactoryExtensions
    {
        public static IModbusMaster CreateRtuMaster(this ModbusFactory factory, SerialPort port) => new ModbusMaster(new ModbusRtuTransport(port));
    }
}
