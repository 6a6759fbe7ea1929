/*
 * Converts System.Version to and from a JSON string: reading parses text such as "2.1.0" into
 * Major 2, Minor 1, Build 0, and writing emits the same dotted text.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.JsonConverters
{
    public class VersionJsonConverter : JsonConverter<Version>
    {
        public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return Version.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
