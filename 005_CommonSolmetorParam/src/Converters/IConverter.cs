/*
 * Untyped converter contract; SourceType and TargetType report the raw and converted types it maps
 * between.
 */
using System;
using Newtonsoft.Json;

namespace Common.SolmetorParam.Converters
{
    public interface IConverter
    {
        [JsonIgnore]
        Type SourceType { get; }
        [JsonIgnore]
        Type TargetType { get; }

        object Convert(IParam param, object value);
        object ConvertBack(IParam param, object value);
    }
}
