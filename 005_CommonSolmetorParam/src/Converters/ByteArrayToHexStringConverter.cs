/*
 * Converts a parameter's raw bytes to hex text and back through one shared instance.
 */
using static Common.SolmetorParam.Utilities.ParamUtility;

namespace Common.SolmetorParam.Converters
{
    public class ByteArrayToHexStringConverter : SingletonConverter<ByteArrayToHexStringConverter, byte[], string>
    {
        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            return ByteArrayToHexString(value);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            // The parsed bytes are passed through Resize with the parameter's Length.
            return Resize(HexStringToByteArray(value), param.Length);
        }
    }    
}
