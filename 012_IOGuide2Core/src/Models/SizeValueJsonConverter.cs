/*
 * Stores a size value as one JSON string. Writing uses Description rather than ToString, so
 * reading it back through SizeValue.Parse works only if Parse accepts that description text.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    public class SizeValueJsonConverter : JsonConverter<ISizeValue>
    {
        public override ISizeValue ReadJson(JsonReader reader, Type objectType, ISizeValue existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return SizeValue.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, ISizeValue value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Description);
        }
    }
}
