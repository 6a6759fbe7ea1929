/*
 * Displays a Dimension by returning the Description that the value itself carries, so changes to
 * how dimensions read belong in Dimension rather than in this singleton converter.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    /// <summary>
    /// Represent Depth, Width, Thickness as double type.
    /// </summary>
    public class DimensionConverter : SingletonConverter<DimensionConverter, Dimension, string>
    {
        public override string Convert(IParam param, Dimension value, object rawValue)
        {
            return value.Description;
        }

        public override Dimension ConvertBack(IParam param, string value, object rawValue)
        {
            throw new System.NotImplementedException();
        }
    }
}
