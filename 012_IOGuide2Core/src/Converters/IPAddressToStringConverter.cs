/*
 * Converts between IPAddress objects and their text. Converting back first requires exactly four
 * dot-separated parts, so shorthand forms such as "10" and IPv6 text are rejected with
 * FormatException.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using System;
using System.Net;

namespace IOGuide2.Core.Converters
{
    public class IPAddressToStringConverter : Common.SolmetorParam.Converters.Converter<IPAddress, string>
    {
        public override string Convert(IParam param, IPAddress value, object rawValue)
        {
            return value.ToString();
        }

        public override IPAddress ConvertBack(IParam param, string value, object rawValue)
        {
            if (value.Split('.').Length == 4) return IPAddress.Parse(value);
            else throw new FormatException();
        }
    }
}
