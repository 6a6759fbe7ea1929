/*
 * Stand-in for the NModbus library, which is not served: the reply of function 15 and the request message the master
 * builds for the standard functions.
 */
using System;
using System.Linq;

namespace NModbus.Message
{
    public class WriteMultipleCoilsResponse : IModbusMessage
    {
        public byte FunctionCode { get; set; }
        public byte SlaveAddress { get; set; }
        public ushort TransactionId { get; set; }
        public ushort StartAddress { get; set; }
        public ushort NumberOfPoints { get; set; }
        public byte[] MessageFrame => new[] { SlaveAddress }.Concat(ProtocolDataUnit).ToArray();
        public byte[] ProtocolDataUnit => new[] { FunctionCode, (byte)(StartAddress >> 8), (byte)StartAddress, (byte)(NumberOfPoints >> 8), (byte)NumberOfPoints };

        public void Initialize(byte[] frame)
        {
            if (frame.Length < 6)
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }

            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            StartAddress = (ushort)(frame[2] << 8 | frame[3]);
            NumberOfPoints = (ushort)(frame[4] << 8 | frame[5]);
        }
    }

    internal class Request : IModbusMessage
    {
        private readonly byte[] _pdu;

        public byte FunctionCode { get => _pdu[0]; set => _pdu[0] = value; }
        public byte SlaveAddress { get; set; }
        public ushort TransactionId { get; set; }
        public byte[] MessageFrame => new[] { SlaveAddress }.Concat(_pdu).ToArray();
        public byte[] ProtocolDataUnit => _pdu;

        /// <summary>The function code, then each word high byte first, then the data bytes as they are.</summary>
        public Request(byte slaveAddress, byte functionCode, ushort[] words, params byte[] data)
        {
            SlaveAddress = slaveAddress;
            _pdu = new[] { functionCode }.Concat(words.SelectMany(x => new[] { (byte)(x >> 8), (byte)x })).Concat(data).ToArray();
        }

        public void Initialize(byte[] frame) => throw new NotSupportedException();
    }
}
