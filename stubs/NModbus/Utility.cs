/*
 * Stand-in for the NModbus library, which is not served: the CRC16 of Modbus RTU and the exact read of a reply.
 */
using System.IO;

namespace NModbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>CRC16 (polynomial 0xA001, start 0xFFFF), low byte first; over a frame that ends with its own CRC it is 0.</summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (ushort)((crc & 1) != 0 ? crc >> 1 ^ 0xA001 : crc >> 1);
                }
            }

            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}

namespace NModbus.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>Reads count bytes; a closed connection throws IOException.</summary>
        public static byte[] ReadExactly(this Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                {
                    throw new IOException("The connection was closed before the whole reply arrived.");
                }
            }

            return buffer;
        }
    }
}
