using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Utilities;
using System;

namespace IOGuide2.Core
{
    internal class RevisionConverter : Converter<Revision, string>
    {
        public override string Convert(IParam param, Revision value, object rawValue)
        {
            return RevisionUtility.ToFormattedString(value.RawRevision);
        }

        public override Revision ConvertBack(IParam param, string value, object rawValue)
        {
            throw new NotImplementedException();
        }
    }
}
