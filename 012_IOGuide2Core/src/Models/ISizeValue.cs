/*
 * A size with its description, serialized through the converter declared on the interface.
 */
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    [JsonConverter(typeof(SizeValueJsonConverter))]
    public interface ISizeValue
    {
        int Size { get; }
        string Description { get; }
    }
}
