/*
 * Converts between the byte arrays the tool shows as hex and the ushort and bool arrays that
 * NModbus reads and writes. Word data goes through SwapWord, so on a little-endian machine each
 * word's high byte comes first, as on the wire. Bit data maps byte by byte, with bit 0 of the
 * first byte as the first point. Hex parsing and formatting sit on either side of these
 * conversions, and Padding sizes user input to the byte count a request needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ModbusProtocolMessenger.Utilities
{
    static internal class ByteArrayUtility
    {
        public const string Prefix = "0x";

        /// <summary>
        /// Rounds up: 1 to 8 bits need 1 byte, and 9 bits need (9+7)/8 = 2.
        /// </summary>
        public static int GetByteLength(int bitLength)
        {
            return (bitLength + 7) / 8;
        }

        /// <summary>
        /// Returns a swapped copy and leaves the input untouched; on an odd length the last byte
        /// stays put, so 01 02 03 becomes 02 01 03.
        /// </summary>
        public static byte[] SwapWord(this byte[] source)
        {
            int length = source.Length;
            byte[] ret = new byte[length];
            Array.Copy(source, ret, source.Length);

            for (int i = 0; i < length / 2; i++)
            {
                (ret[i * 2], ret[i * 2 + 1]) = (ret[i * 2 + 1], ret[i * 2]);
            }

            return ret;
        }

        public static ushort[] ToUShortArray(this byte[] source)
        {
            source = SwapWord(source);
            // Rounding up lets an odd trailing byte fill the low half of a last word: 01 02 03
            // swaps to 02 01 03 and reads as 0x0102, 0x0003.
            ushort[] ret = new ushort[(source.Length + 1) / 2];
            Buffer.BlockCopy(source, 0, ret, 0, source.Length);
            return ret;
        }

        public static bool[] ToBoolArray(byte[] source)
        {
            // The swap also reorders bits: bytes 01 00 become 00 01, so the one set bit lands at
            // index 8.
            source = SwapWord(source);
            var bitArray = new BitArray(source);
            var ret = new bool[bitArray.Length];
            bitArray.CopyTo(ret, 0);
            return ret;
        }

        public static string ToHexString(byte[] source)
        {
            string ret = string.Empty;
            // Null input gives an empty string instead of throwing.
            if (source != null)
            {
                foreach (byte value in source)
                {
                    ret += $"{value:X2}";
                }
            }
            return ret;
        }

        public static string ToHexString(ushort[] source)
        {
            string ret = string.Empty;
            if (source != null)
            {
                foreach (ushort value in source)
                {
                    ret += $"{value:X4}";
                }
            }
            return ret;
        }

        public static string ToHexString(bool[] source)
        {
            // The last byte is filled with zero bits, so 3 bools make 1 byte; unlike ToBoolArray
            // there is no word swap.
            var bitArray = new BitArray(source);
            var bytes = new byte[GetByteLength(source.Length)];
            bitArray.CopyTo(bytes, 0);
            return ToHexString(bytes);
        }

        /// <summary>
        /// Null or empty text returns null, and "0x" alone returns an empty array. An odd digit
        /// count gets a trailing 0, so "ABC" reads as AB C0. A non-hex character makes byte.Parse
        /// throw FormatException.
        /// </summary>
        public static byte[] FromHexString(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            if (source.ToUpper().StartsWith(Prefix.ToUpper()))
            {
                source = source.Substring(Prefix.Length);
            }

            if (source.Length % 2 != 0)
            {
                source = source.PadRight(source.Length + 1, '0');
            }

            var ret = new byte[source.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = byte.Parse(source.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return ret;
        }

        public static byte[] FromUShortArray(ushort[] source)
        {
            byte[] ret = null;
            if (source != null)
            {
                // Each word becomes two bytes; after the swap, 0x1234 gives 12 34 on a
                // little-endian machine.
                ret = new byte[source.Length * 2];
                Buffer.BlockCopy(source, 0, ret, 0, ret.Length);
                ret = SwapWord(ret);
            }
            return ret;
        }

        public static byte[] FromBoolArray(bool[] source)
        {
            // Bit i of the result is source[i], counting from bit 0 of byte 0, so [true, false,
            // true] gives 05.
            var bitArray = new BitArray(source);
            var ret = new byte[GetByteLength(bitArray.Length)];
            bitArray.CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// Cuts or extends the sequence to exactly length items, appending default(TSource); one
        /// byte padded to 4 gains three zero bytes.
        /// </summary>
        public static IEnumerable<TSource> Padding<TSource>(this IEnumerable<TSource> source, int length)
        {
            var diff = source.Count() - length;
            if (diff > 0)
            {
                source = source.Take(length);
            }
            else if (diff < 0)
            {
                source = source.Concat(new TSource[Math.Abs(diff)]);
            }

            return source;
        }
    }
}
