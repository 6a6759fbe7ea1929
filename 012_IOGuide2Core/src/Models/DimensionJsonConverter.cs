/*
 * Stores a Dimension as one JSON string in its "W x H x L" form and reads it back through
 * Dimension.Parse.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    public class DimensionJsonConverter : JsonConverter<Dimension>
    {
        public override Dimension ReadJson(JsonReader reader, Type objectType, Dimension existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return Dimension.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, Dimension value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
