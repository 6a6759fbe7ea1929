/*
 * Converts values to and from byte arrays and hex text, resizes arrays, and swaps bytes or 16-bit
 * halves. Numbers go through BitConverter, so the byte order is the machine's. ValueToByteArray
 * and ByteArrayToValue are counterparts: bool uses one byte, and enums are handled through their
 * underlying integer type. GetRootCommParam climbs from a struct entry to the parameter that holds
 * it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Common.SolmetorParam.Exceptions;

namespace Common.SolmetorParam.Utilities
{
    // 값 <-> 바이트 변환은 통신 포트가 넘겨주는 순서(워드마다 little-endian)를 따른다
    public static class ParamUtility
    {
        public static string ByteArrayToHexString(byte[] value)
        {
            // A null array gives an empty string; {0x01, 0xAB} gives "01 AB".
            return value == null ? string.Empty : BitConverter.ToString(value).Replace('-', ' ');
        }

        public static byte[] HexStringToByteArray(string value)
        {
            // Every "0x"/"0X" is removed and any non-hex character is dropped; for example,
            // "0x1A-2b" becomes "1A2b" and then {0x1A, 0x2B}.
            var hex = new string((value ?? string.Empty).Replace("0x", "").Replace("0X", "").Where(Uri.IsHexDigit).ToArray());
            // An odd digit count is padded at the front: "ABC" becomes "0ABC", giving {0x0A,
            // 0xBC}.
            if (hex.Length % 2 != 0) hex = "0" + hex;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return bytes;
        }

        public static byte[] Resize(byte[] value, int length)
        {
            var result = new byte[length];
            // A shorter target cuts off the tail, and a longer one is zero-filled at the end:
            // {1,2} resized to 4 gives {1,2,0,0}.
            Buffer.BlockCopy(value, 0, result, 0, Math.Min(length, value.Length));
            return result;
        }

        public static byte[] ByteSwap(byte[] value)
        {
            var result = (byte[])value.Clone();
            // Adjacent byte pairs are swapped on a copy, and an odd trailing byte stays where it
            // is: {1,2,3} becomes {2,1,3}.
            for (int i = 0; i + 1 < result.Length; i += 2)
            {
                (result[i], result[i + 1]) = (result[i + 1], result[i]);
            }
            return result;
        }

        public static byte[] WordSwap(byte[] value)
        {
            var result = (byte[])value.Clone();
            // Each complete 4-byte group swaps its two 2-byte halves on a copy, and fewer than 4
            // leftover bytes are untouched: {1,2,3,4,5} becomes {3,4,1,2,5}.
            for (int i = 0; i + 3 < result.Length; i += 4)
            {
                (result[i], result[i + 1], result[i + 2], result[i + 3]) = (result[i + 2], result[i + 3], result[i], result[i + 1]);
            }
            return result;
        }

        /// <summary>
        /// Rounds up: 9 bits need 2 bytes, and 17 bits need 2 words.
        /// </summary>
        public static int GetByteLength(int bitLength) => (bitLength + 7) / 8;

        public static int GetWordLength(int bitLength) => (bitLength + 15) / 16;

        public static byte[] ValueToByteArray(this object value)
        {
            switch (value)
            {
                // A byte array is returned as the same instance, so the caller shares it with the
                // value.
                case byte[] bytes: return bytes;
                case byte b: return new[] { b };
                case sbyte sb: return new[] { (byte)sb };
                // BitConverter writes a bool as one byte, 1 or 0.
                case bool bo: return BitConverter.GetBytes(bo);
                case short s: return BitConverter.GetBytes(s);
                case ushort us: return BitConverter.GetBytes(us);
                case int i: return BitConverter.GetBytes(i);
                case uint ui: return BitConverter.GetBytes(ui);
                case long l: return BitConverter.GetBytes(l);
                case ulong ul: return BitConverter.GetBytes(ul);
                case float f: return BitConverter.GetBytes(f);
                case double d: return BitConverter.GetBytes(d);
                // An enum is turned into its underlying integer and converted again, so an enum
                // backed by ushort gives 2 bytes.
                case Enum e: return ValueToByteArray(System.Convert.ChangeType(e, e.GetTypeCode()));
                default: throw new SolmetorParamException(ParameterCode.InvalidValue, value);
            }
        }

        public static object ByteArrayToValue(byte[] value, Type type)
        {
            // A byte array is returned as the same instance, with no resizing.
            if (type == typeof(byte[])) return value;
            var underlying = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            // Marshal.SizeOf reports 4 for bool, so bool is set to 1 byte explicitly. The input is
            // fitted to the type's size: {0x34, 0x12} read as Int32 becomes {0x34,0x12,0,0}, which
            // is 0x1234 on a little-endian machine.
            var bytes = Resize(value, underlying == typeof(bool) ? 1 : Marshal.SizeOf(underlying));
            object result;
            switch (Type.GetTypeCode(underlying))
            {
                case TypeCode.Byte: result = bytes[0]; break;
                case TypeCode.SByte: result = (sbyte)bytes[0]; break;
                case TypeCode.Boolean: result = bytes[0] != 0; break;
                case TypeCode.Int16: result = BitConverter.ToInt16(bytes, 0); break;
                case TypeCode.UInt16: result = BitConverter.ToUInt16(bytes, 0); break;
                case TypeCode.Int32: result = BitConverter.ToInt32(bytes, 0); break;
                case TypeCode.UInt32: result = BitConverter.ToUInt32(bytes, 0); break;
                case TypeCode.Int64: result = BitConverter.ToInt64(bytes, 0); break;
                case TypeCode.UInt64: result = BitConverter.ToUInt64(bytes, 0); break;
                case TypeCode.Single: result = BitConverter.ToSingle(bytes, 0); break;
                case TypeCode.Double: result = BitConverter.ToDouble(bytes, 0); break;
                // Any type code not listed above is reported with the type name and the input
                // bytes as hex.
                default: throw new SolmetorParamException(ParameterCode.ConvertFailed, type.Name, ByteArrayToHexString(value));
            }
            // For an enum type, the underlying number is wrapped back into the enum.
            return type.IsEnum ? Enum.ToObject(type, result) : result;
        }

        public static ICommParam GetRootCommParam(this ICommParam param)
        {
            // Climbs only while the current parameter is a struct entry and its parent is an
            // ICommParam; a parameter that is not a struct entry is returned as it is.
            while (param.IsStructEntry && param.Parent is ICommParam parent)
            {
                param = parent;
            }
            return param;
        }
    }

    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Extension form of ParamUtility.Resize, for the same truncate or zero-fill behaviour.
        /// </summary>
        public static byte[] Resize(this byte[] value, int length) => ParamUtility.Resize(value, length);
    }
}
