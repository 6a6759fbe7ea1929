/*
 * Reads and writes DateTime JSON values as date-only text in yyyy-MM-dd form, the same pattern
 * that ReleaseNotes.Add parses.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.JsonConverters
{
    public class DateTimeJsonConverter : JsonConverter<DateTime>
    {
        public const string FORMAT = "yyyy-MM-dd";

        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return DateTime.ParseExact(reader.Value.ToString(), FORMAT, null);
        }

        /// <summary>
        /// Drops the time of day, so reading back a written value yields midnight.
        /// </summary>
        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString(FORMAT));
        }
    }
}
