/*
 * Stand-in for the NModbus library, which is not served: the interfaces and the device exception of a Modbus master.
 */
using System;

namespace NModbus
{
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }
        byte SlaveAddress { get; set; }
        ushort TransactionId { get; set; }
        byte[] MessageFrame { get; }
        byte[] ProtocolDataUnit { get; }
        void Initialize(byte[] frame);
    }

    public interface IModbusTransport : IDisposable
    {
        /// <summary>Milliseconds; System.Threading.Timeout.Infinite by default.</summary>
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        /// <summary>How often a request is sent again after an I/O, timeout or format error; 3 by default.</summary>
        int Retries { get; set; }
    }

    public interface IModbusSerialTransport : IModbusTransport
    {
    }

    public interface IModbusMaster : IDisposable
    {
        IModbusTransport Transport { get; }
        bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value);
        void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value);
        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
        /// <summary>Sends the request and hands the reply frame (unit id and PDU; on RTU also the CRC) to a new TResponse.</summary>
        TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new();
    }

    /// <summary>Thrown when the device answers with an exception reply (function code | 0x80).</summary>
    public class SlaveException : Exception
    {
        public byte FunctionCode { get; }
        public byte SlaveExceptionCode { get; }

        public SlaveException(byte functionCode, byte slaveExceptionCode)
            : base($"Function code {functionCode}, exception code {slaveExceptionCode}.")
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }
    }
}
