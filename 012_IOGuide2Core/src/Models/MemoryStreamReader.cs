/*
 * Reads raw bytes, and 16- or 32-bit unsigned integers in either byte order, from a fixed byte
 * array. It throws EndOfStreamException when fewer bytes remain than requested.
 */
using System.IO;

namespace IOGuide2.Core.Models
{
    public class MemoryStreamReader : MemoryStream
    {
        /// <summary>
        /// Passing false for writable makes the stream read-only, so the wrapped array cannot be
        /// changed through it.
        /// </summary>
        public MemoryStreamReader(byte[] data) : base(data, false) { }

        public byte[] ReadBytes(int count)
        {
            var bytes = new byte[count];
            // A short count means the data ran out; the position has still moved past the bytes
            // that were read.
            if (Read(bytes, 0, count) != count)
                throw new EndOfStreamException();
            return bytes;
        }

        public ushort ReadUInt16(bool littleEndian)
        {
            return (ushort)ReadValue(2, littleEndian);
        }

        public uint ReadUInt32(bool littleEndian)
        {
            return ReadValue(4, littleEndian);
        }

        private uint ReadValue(int size, bool littleEndian)
        {
            uint value = 0;
            byte[] bytes = ReadBytes(size);
            // Example: bytes 12 34 give 0x3412 little-endian, because byte i is shifted by 8*i,
            // and 0x1234 big-endian, because the first byte is shifted highest.
            for (int i = 0; i < size; i++)
                value |= (uint)bytes[i] << (8 * (littleEndian ? i : size - 1 - i));
            return value;
        }
    }
}
