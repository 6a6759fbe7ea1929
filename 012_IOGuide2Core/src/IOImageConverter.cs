/*
 * Shows an IO image as a hex string and parses it back. For an IOImage parameter, the display
 * keeps only the first ImageLength bytes. Parsing instead resizes the bytes to the parameter's
 * full Length, so the text and the stored data can differ in length.
 */
using System.Linq;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class IOImageConverter : SingletonConverter<IOImageConverter, byte[], string>
    {
        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            if (param is IOImage ioImage) value = value.Take((int)ioImage.ImageLength).ToArray();
            return ParamUtility.ByteArrayToHexString(value);
        }
        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            var data = ParamUtility.HexStringToByteArray(value);
            if (param is IOImage ioImage) data = ParamUtility.Resize(data, ((Param)ioImage).Length);
            return data;
        }
    }

}
