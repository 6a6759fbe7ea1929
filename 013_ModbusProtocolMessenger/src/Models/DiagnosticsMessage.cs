/*
 * Builds the function 8 (diagnostics) request frame for NModbus custom-message execution and parses the reply. The
 * PDU is the function code, the sub-function and the data words, all 16-bit fields big-endian. Initialize reads
 * every byte from offset 4 on as data, so on a serial transport Data ends with the two CRC bytes.
 */
using System;
using System.Linq;
using NModbus;
using NModbus.Data;

namespace ModbusProtocolMessenger.Models
{
    public class DiagnosticsMessage : IModbusMessage
    {
        public byte FunctionCode { get; set; }
        public ushort TransactionId { get; set; }
        public byte SlaveAddress { get; set; }
        public ushort SubFunctionCode { get; set; }
        public RegisterCollection Data { get; set; }

        public DiagnosticsMessage()
        {
        }

        public DiagnosticsMessage(byte slaveAddress, ushort subFunctionCode, RegisterCollection data)
        {
            FunctionCode = 8;
            SlaveAddress = slaveAddress;
            SubFunctionCode = subFunctionCode;
            Data = data;
        }

        public byte[] MessageFrame => new[] { SlaveAddress }.Concat(ProtocolDataUnit).ToArray();

        public byte[] ProtocolDataUnit => new[] { FunctionCode, (byte)(SubFunctionCode >> 8), (byte)SubFunctionCode }
            .Concat(Data.NetworkBytes)
            .ToArray();

        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            if (frame.Length < 4)
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }

            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            SubFunctionCode = (ushort)(frame[2] << 8 | frame[3]);
            Data = new RegisterCollection(frame.Skip(4).ToArray());
        }
    }
}
