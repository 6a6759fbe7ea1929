using System;
using System.Linq;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core
{
    public class IPAddressConverter : Common.SolmetorParam.Converters.Converter<byte[], string>
    {
        public const string NAME = "IPAddress";

        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            // Any length other than four throws FormatException before formatting, so a
            // wrong-sized buffer never renders as an address.
            if (!(value.Length == 4)) throw new FormatException();
            return string.Join(".", value.Select(x => x.ToString()));
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            throw new NotImplementedException();
        }
    }
}
