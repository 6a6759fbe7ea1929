/*
 * Sends one request with a connection setting and returns its outcome; failures are logged, not thrown.
 */
using System.Threading.Tasks;
using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.Services
{
    public interface ICommService
    {
        Task<CommResult> CommunicateAsync(ICommSetting commSetting, ModbusFunction modbusFunction, byte slaveAddress, ushort startAddress, ushort numberOfPoints, byte[] sendData);
    }
}
