/*
 * Shows a six-byte array as colon-separated uppercase hex pairs, e.g. {0, 26, 43, 60, 77, 94} as
 * "00:1A:2B:3C:4D:5E"; any other length throws FormatException.
 */
using System;
using System.Linq;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core
{
    public class MACAddressConverter : Common.SolmetorParam.Converters.Converter<byte[], string>
    {
        public const string NAME = "MACAddress";
        public const string SEPARATOR = ":";

        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            if (!(value.Length == 6)) throw new FormatException();
            // "X2" keeps leading zeros, so every octet takes exactly two characters.
            string[] textArray = value.Select(x => x.ToString("X2")).ToArray();
            return string.Join(SEPARATOR, textArray);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            throw new NotImplementedException();
        }
    }
}
