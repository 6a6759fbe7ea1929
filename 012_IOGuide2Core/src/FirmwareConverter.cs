/*
 * Formats a firmware version from the first two bytes: byte 1 in hexadecimal as the major part and
 * byte 0 as a three-digit decimal, so {5, 0x12} gives "12.005". Converting back always throws.
 */
using System;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core
{
    public class FirmwareConverter : Common.SolmetorParam.Converters.Converter<byte[], string>
    {
        public const string NAME = "Firmware";

        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            return string.Format("{0:X}.{1:D3}", value[1], value[0]);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            throw new InvalidOperationException();
        }
    }
}
