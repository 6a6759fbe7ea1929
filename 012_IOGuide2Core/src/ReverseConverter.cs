/*
 * Shows a byte array as hex with its byte order reversed and parses the text back the same way.
 * ConvertBack resizes the parsed bytes to the parameter's Length before reversing them, so any
 * padding or truncation applies to the displayed order.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Utilities;
using System.Linq;

namespace IOGuide2.Core
{
    /// <summary>
    /// Invert the order of data in the byte array. (byte[] -> hexstring)
    /// </summary>
    public class ReverseConverter : Converter<byte[], string>
    {
        public const string NAME = "Reverse";

        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            value = value.Reverse().ToArray();
            return ParamUtility.ByteArrayToHexString(value);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            var data = ParamUtility.Resize(ParamUtility.HexStringToByteArray(value), param.Length);
            return data.Reverse().ToArray();
        }
    }
}
