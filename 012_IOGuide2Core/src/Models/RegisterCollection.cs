/*
 * A list of 16-bit register values that converts to and from byte arrays. Bytes writes each value
 * in host byte order, and NetworkBytes writes each one high byte first. The two factories build
 * the list from raw or network-order bytes through ModbusService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace IOGuide2.Core.Models
{
    public partial class RegisterCollection : Collection<ushort>
    {
        public byte[] Bytes
        {
            get
            {
                // ByteCount only sets the starting capacity, and the stream grows as needed.
                MemoryStream tempStream = new MemoryStream(ByteCount);

                foreach (ushort value in this)
                {
                    byte[] temp = BitConverter.GetBytes(value);
                    tempStream.Write(temp, 0, temp.Length);
                }

                return tempStream.ToArray();
            }
        }
        public byte[] NetworkBytes
        {
            get
            {
                MemoryStream tempStream = new MemoryStream(ByteCount);

                foreach (ushort value in this)
                {
                    // Each value is swapped to network order before BitConverter writes it, so
                    // 0x1234 yields 0x12 and then 0x34 on any host.
                    byte[] temp = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)value));
                    tempStream.Write(temp, 0, temp.Length);
                }

                return tempStream.ToArray();
            }
        }

        /// <summary>
        /// Cast to byte, so the result wraps once the list holds more than 127 values: 128 values
        /// give 0.
        /// </summary>
        public byte ByteCount => (byte)(Count * 2);

        public RegisterCollection() { }
        public RegisterCollection(IList<ushort> list) : base(list) { }

        public static RegisterCollection FromBytes(byte[] bytes)
        {
            return new RegisterCollection((IList<ushort>)ModbusService.BytesToHostUInt16(bytes));
        }
        public static RegisterCollection FromNetworkBytes(byte[] networkBytes)
        {
            return new RegisterCollection((IList<ushort>)ModbusService.NetworkBytesToHostUInt16(networkBytes));
        }
    }
}
