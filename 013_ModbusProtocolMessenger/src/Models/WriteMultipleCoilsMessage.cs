/*
 * Builds the function 15 request frame for NModbus custom-message execution and can also parse
 * such a frame back into its fields. The constructor derives ByteCount from the bit count.
 * ProtocolDataUnit lays out the function code, start address, bit count, byte count and packed
 * coil bytes, with both 16-bit fields big-endian. MessageFrame puts the slave address in front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NModbus;
using NModbus.Data;
using NModbus.Utility;

namespace ModbusProtocolMessenger.Models
{
    public class WriteMultipleCoilsMessage : IModbusMessage
    {
        public byte FunctionCode { get; set; }
        public ushort TransactionId { get; set; }
        public byte SlaveAddress { get; set; }
        public ushort StartAddress { get; set; }
        public ushort BitCount { get; set; }
        public byte ByteCount { get; set; }
        public DiscreteCollection Data { get; set; }

        public WriteMultipleCoilsMessage()
        {
        }

        public WriteMultipleCoilsMessage(byte slaveAddress, ushort startAddress, ushort bitCount, bool[] data)
        {
            FunctionCode = 15;
            SlaveAddress = slaveAddress;
            StartAddress = startAddress;
            BitCount = bitCount;
            // 10 bits give (10+7)/8 = 2 bytes.
            ByteCount = (byte)Utilities.ByteArrayUtility.GetByteLength(bitCount);
            // The bool array's own length decides how many bytes Data yields, so 16 bools give 2
            // bytes even when BitCount is 10.
            Data = new DiscreteCollection(data);
        }

        /// <summary>
        ///     Gets the message frame associated with this message which is the ProtocolDataUnit plus the additional data defined
        ///     by the specific ModbusTransport (header and footer).
        /// </summary>
        public byte[] MessageFrame => new List<byte>
        {
            SlaveAddress
        }.Concat(ProtocolDataUnit).ToArray();

        /// <summary>
        ///     Gets the Protocol Data Unit (PDU) for the message.
        /// </summary>
        public byte[] ProtocolDataUnit => new List<byte>
        {
            FunctionCode
        }.Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)StartAddress)))
        .Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)BitCount)))
        .Concat([ByteCount])
        .Concat(Data.NetworkBytes)
        .ToArray();

        /// <summary>
        /// Requires at least 7 bytes, or it throws FormatException, and a null frame throws
        /// ArgumentNullException. It reads the slave address at offset 0 and the function code at
        /// 1. The start address (2 to 3) and bit count (4 to 5) are read big-endian, the byte count
        /// at 6, and the data from 7.
        /// </summary>
        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            if (frame.Length < 7)
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }

            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            // Bytes 00 0A at offset 2 give start address 10.
            StartAddress = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
            BitCount = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));
            ByteCount = frame[6];
            // Take stops at the end of the frame, so a short frame gives fewer data bytes without
            // an error.
            Data = new DiscreteCollection(frame.Skip(7).Take(ByteCount).ToArray());
        }
    }
}
