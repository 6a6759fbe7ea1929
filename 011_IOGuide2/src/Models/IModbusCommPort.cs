/*
 * Extends the communication port contract with a one-byte Modbus slave address.
 */
using Common.SolmetorParam.Ports;

namespace IOGuide2.Models
{
    /// <summary>
    /// Modbusモジュール制御用インタフェースを定義する。
    /// </summary>
    public interface IModbusCommPort : ICommPort
    {
        byte SlaveAddress { get; }
    }
}
