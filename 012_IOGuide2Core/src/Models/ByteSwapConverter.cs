/*
 * Converts a byte array to a hex string after reversing its byte order with ParamUtility.ByteSwap,
 * and converts such a string back the same way.
 */
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Utilities;

namespace IOGuide2.Core.Models
{
  public class ByteSwapConverter : Converter<byte[], string>
  {
    public const string NAME = "ByteSwap";

    public override string Convert(Common.SolmetorParam.IParam param, byte[] value, object rawValue)
    {
      return ParamUtility.ByteArrayToHexString(ParamUtility.ByteSwap(value));
    }

    public override byte[] ConvertBack(Common.SolmetorParam.IParam param, string value, object rawValue)
    {
      var val = ParamUtility.HexStringToByteArray(value);
      // The parsed bytes are resized to the parameter's length before the swap, so the swap works
      // on the full-length array.
      var res = ParamUtility.Resize(val, param.Length);
      return ParamUtility.ByteSwap(res);
    }
  }
}
