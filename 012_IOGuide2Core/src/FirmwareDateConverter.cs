using System;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core
{
    public class FirmwareDateConverter : Common.SolmetorParam.Converters.Converter<byte[], string>
    {
        public const string NAME = "FirmwareDate";

        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            //Suppose that the value to work this is byte array of length 4.
            //First byte represents Date.
            //Second byte represents Month.
            //Last 2 bytes represent Year.
            var year = BitConverter.ToUInt16(value, 2);
            var month = value[1];
            var date = value[0];

            return string.Format("{0:X2}/{1:X2}/{2:X4}", month, date, year);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            throw new InvalidOperationException();
        }
    }
}
