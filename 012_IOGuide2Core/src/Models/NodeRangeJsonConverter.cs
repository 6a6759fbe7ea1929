/*
 * Stores a NodeRange as a single JSON string from its ToString form and rebuilds it with
 * NodeRange.Parse, so Parse must accept what ToString writes.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    public class NodeRangeJsonConverter : JsonConverter<NodeRange>
    {
        public override NodeRange ReadJson(JsonReader reader, Type objectType, NodeRange existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return NodeRange.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, NodeRange value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
