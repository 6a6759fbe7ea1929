/*
 * Stores a FloatRange as a single JSON string, writing its ToString text and reading it back
 * through FloatRange.Parse, so the two must stay round-trip compatible.
 */
using Newtonsoft.Json;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
    public class FloatRangeJsonConverter : JsonConverter<FloatRange>
    {
        public override FloatRange ReadJson(JsonReader reader, System.Type objectType, FloatRange existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null makes reader.Value null, and ToString then throws here.
            return FloatRange.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, FloatRange value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
