/*
 * Converts an 8-byte date and time value to text in year-month-day hour:minute:second form, and
 * converts such text back.
 */
using Common.SolmetorParam.Converters;
using System;

namespace IOGuide2.Core.Models
{
  public class RTCConverter : Common.SolmetorParam.Converters.Converter<byte[], string>
  {
    public const string NAME = "RTC";

    public override string Convert(Common.SolmetorParam.IParam param, byte[] value, object rawValue)
    {

      if (value.Length != 8)
        throw new FormatException();

      // Layout: the year is in bytes 6-7, read by BitConverter, then month in 5, day in 4, hour in
      // 3, minute in 2 and second in 0; byte 1 is ignored.
      var year = BitConverter.ToUInt16(value, 6);
      var month = value[5];
      var day = value[4];
      var hour = value[3];
      var min = value[2];
      var sec = value[0];
      return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", year, month, day, hour, min, sec);
    }

    public override byte[] ConvertBack(Common.SolmetorParam.IParam param, string value, object rawValue)
    {
      var separators = new[] { '-', ' ', ':' };
      // Exactly six fields are required; extra separators, such as a double space, produce empty
      // fields and fail this count.
      var str = value.Split(separators);
      if (str.Length != 6)
        throw new FormatException();

      var year = ushort.Parse(str[0]);
      var res = new byte[8];
      // The year is written low byte at 6 and high byte at 7. Byte 1 stays 0, and any field above
      // 255 makes byte.Parse throw.
      res[7] = (byte)((year >> 8) & 0xFF);
      res[6] = (byte)((year >> 0) & 0xFF);
      res[5] = byte.Parse(str[1]);
      res[4] = byte.Parse(str[2]);
      res[3] = byte.Parse(str[3]);
      res[2] = byte.Parse(str[4]);
      res[0] = byte.Parse(str[5]);
      return res;
    }
  }
}
