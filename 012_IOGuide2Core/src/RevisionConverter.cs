/*
 * Displays a Revision by passing its RawRevision to RevisionUtility.ToFormattedString, which
 * decides the text layout; the class is internal to this assembly.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Utilities;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    internal class RevisionConverter : Common.SolmetorParam.Converters.Converter<Revision, string>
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
