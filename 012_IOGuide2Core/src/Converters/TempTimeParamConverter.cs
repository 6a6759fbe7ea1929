/*
 * Reads the first two bytes of the data as an unsigned 16-bit number in the platform byte order
 * and writes a number back as exactly two bytes; any extra input bytes are ignored.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using System;
using System.Text;

namespace IOGuide2.Core.Converters
{
    public class TempTimeParamConverter : Common.SolmetorParam.Converters.Converter<byte[], ushort>
    {
        public override ushort Convert(IParam param, byte[] value, object rawValue)
        {
            return BitConverter.ToUInt16(value, 0);
        }

        public override byte[] ConvertBack(IParam param, ushort value, object rawValue)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
