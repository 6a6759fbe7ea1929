/*
 * Stand-in for the NModbus library, which is not served: the Modbus TCP (MBAP header) and RTU (CRC16) framing.
 * Exchange sends one request and returns the reply frame: unit id and PDU on TCP, slave, PDU and CRC on RTU.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using NModbus.Extensions;
using NModbus.Utility;

namespace NModbus
{
    internal abstract class ModbusTransport : IModbusTransport
    {
        public int ReadTimeout { get; set; } = Timeout.Infinite;
        public int WriteTimeout { get; set; } = Timeout.Infinite;
        public int Retries { get; set; } = 3;

        public abstract byte[] Exchange(IModbusMessage request);
        public abstract void Dispose();
    }

    internal class ModbusTcpTransport : ModbusTransport
    {
        private readonly TcpClient _client;
        private ushort _transactionId;

        public ModbusTcpTransport(TcpClient client)
        {
            _client = client;
        }

        public override byte[] Exchange(IModbusMessage request)
        {
            var stream = _client.GetStream();
            stream.ReadTimeout = ReadTimeout;
            stream.WriteTimeout = WriteTimeout;
            request.TransactionId = ++_transactionId;
            var pdu = request.ProtocolDataUnit;
            var frame = new byte[] { (byte)(_transactionId >> 8), (byte)_transactionId, 0, 0, (byte)((pdu.Length + 1) >> 8), (byte)(pdu.Length + 1), request.SlaveAddress }
                .Concat(pdu).ToArray();
            stream.Write(frame, 0, frame.Length);

            // A late reply to an earlier request is passed over.
            while (true)
            {
                var header = stream.ReadExactly(7);
                int length = header[4] << 8 | header[5];
                if (length < 2)
                {
                    throw new IOException($"Invalid MBAP length {length}.");
                }

                var reply = new[] { header[6] }.Concat(stream.ReadExactly(length - 1)).ToArray();
                if ((header[0] << 8 | header[1]) == _transactionId)
                {
                    return reply;
                }
            }
        }

        public override void Dispose() => _client.Close();
    }

    internal class ModbusRtuTransport : ModbusTransport, IModbusSerialTransport
    {
        private readonly SerialPort _port;

        public ModbusRtuTransport(SerialPort port)
        {
            _port = port;
        }

        public override byte[] Exchange(IModbusMessage request)
        {
            _port.ReadTimeout = ReadTimeout;
            _port.WriteTimeout = WriteTimeout;
            var frame = new[] { request.SlaveAddress }.Concat(request.ProtocolDataUnit).ToArray();
            frame = frame.Concat(ModbusUtility.CalculateCrc(frame)).ToArray();
            _port.DiscardInBuffer();
            _port.Write(frame, 0, frame.Length);

            // The reply length follows from its first bytes: an exception reply has one code byte, reads a byte count,
            // diagnostics echo the request, the other writes echo address and quantity (or value).
            var stream = _port.BaseStream;
            var reply = stream.ReadExactly(3);
            int rest = reply[1] > 0x80 ? 2
                : reply[1] <= 4 ? reply[2] + 2
                : reply[1] == 8 ? frame.Length - 3
                : 5;
            reply = reply.Concat(stream.ReadExactly(rest)).ToArray();
            if (ModbusUtility.CalculateCrc(reply).Any(x => x != 0))
            {
                throw new IOException("Checksums failed to match.");
            }

            return reply;
        }

        public override void Dispose() => _port.Close();
    }
}
