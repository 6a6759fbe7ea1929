/*
 * Factory for Modbus messages. The generic methods choose the request from a function code and
 * comm info, with optional payload bytes. The dedicated methods build Diagnostics (0x08), Read
 * Holding Registers (0x03) and Write Multiple Registers (0x10) requests directly from the slave
 * address and register range.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Ports;

namespace IOGuide2.Core.Models
{
    public interface IModbusProtocol
    {
        IModbusMessage GetResponseMessage(IModbusPacket request, byte[] frame);

        IModbusPacket GetRequestPacket(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[]? data = null);

        IModbusMessage GetRequestMessage(byte slaveAddress, ModbusFunctionCode functionCode, IModbusCommInfo commInfo, byte[]? data = null);

        DiagnosticsRequest GetRequestDiagnostics(byte slaveAddress, ushort subFunctionCode, byte[] data);

        ReadHoldingRegistersRequest GetRequestReadHoldingRegisters(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters);

        WriteMultipleRegistersRequest GetRequestWriteMultipleRegisters(byte slaveAddress, ushort startingAddress, ushort quantityOfRegisters, byte[] registerValue);
    }
}
