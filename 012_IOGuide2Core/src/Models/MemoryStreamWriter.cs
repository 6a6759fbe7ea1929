/*
 * Writes raw bytes, and 16- or 32-bit unsigned integers in either byte order, into a growable
 * memory stream; it is the counterpart of MemoryStreamReader.
 */
using System.IO;

namespace IOGuide2.Core.Models
{
    public class MemoryStreamWriter : MemoryStream
    {
        /// <summary>
        /// capacity only sizes the first buffer; the stream grows past it.
        /// </summary>
        public MemoryStreamWriter(int capacity) : base(capacity) { }

        public void WriteBytes(byte[] bytes)
        {
            Write(bytes, 0, bytes.Length);
        }

        public void WriteUInt16(ushort value, bool littleEndian)
        {
            WriteValue(value, 2, littleEndian);
        }

        public void WriteUInt32(uint value, bool littleEndian)
        {
            WriteValue(value, 4, littleEndian);
        }

        private void WriteValue(uint value, int size, bool littleEndian)
        {
            // Writes one byte per pass, shifted out of value. For example, 0x1234 in 2 bytes gives
            // 34 12 little-endian and 12 34 big-endian; bits above size bytes are dropped.
            for (int i = 0; i < size; i++)
                WriteByte((byte)(value >> (8 * (littleEndian ? i : size - 1 - i))));
        }
    }
}
