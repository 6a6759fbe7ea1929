/*
 * One enumeration choice: an object key, its display string, an optional size and its conversions,
 * which are left out of JSON when default.
 */
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.OptionCollections;
using Newtonsoft.Json;


namespace Common.SolmetorParam.EnumEntries
{
    public interface IEnumEntry : ILocalizable
    {
        object Key { get; }
        string Value { get; }

        byte? VariableSize { get; }             

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        ConversionCollection Conversions { get; }
    }   
}
