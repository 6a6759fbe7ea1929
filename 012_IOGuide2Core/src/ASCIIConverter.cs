/*
 * Converts a single byte parameter between three text forms: hex with its character, plain
 * decimal, and prefixed hex. The converted form reuses the hex parser when reading text back, so
 * that mode accepts hex text only, not the character.
 */
using System;
using System.Globalization;
using Common.SolmetorParam;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class ASCIIConverter : DisplayModeConverter<byte>
    {
        public const string NAME = "ASCII";

        public override string ConvertedDescription => "ASCII or Hexadecimal (" + HexaDescription + ")";

        public override string DecimalDescription => "0 ~ 255";

        public override string HexaDescription => "0x00 ~ 0xFF";

        public override string ConvertedConvert(IParam param, byte value)
        {
            // For 65 this gives "0x41 ('A')"; the character is the byte cast directly to char.
            return string.Format("0x{0:X2} ('{1}')", value, (char)value);
        }

        public override byte ConvertedConvertBack(IParam param, string value)
        {
            return HexConvertBack(param, value);
        }

        public override string DecConvert(IParam param, byte value)
        {
            return value.ToString();
        }

        public override byte DecConvertBack(IParam param, string value)
        {
            return byte.Parse(value);
        }

        public override string HexConvert(IParam param, byte value, int size)
        {
            return "0x" + value.ToString(string.Format("X{0}", size * 2));
        }

        public override byte HexConvertBack(IParam param, string value)
        {
            // The prefix check ignores case, so "0X1f" and "1f" both parse to 31; more than two
            // significant hex digits overflow a byte and throw.
            if (value.ToLower().StartsWith("0x")) value = value.Substring(2, value.Length - 2);
            return byte.Parse(value, NumberStyles.HexNumber);
        }
    }
}
