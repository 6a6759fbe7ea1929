/*
 * Writes a ushort as a "0x"-prefixed four-digit upper-case hex string, and reads either that form
 * or a plain decimal string.
 */
using System;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public sealed class UShortHexJsonConverter : JsonConverter<ushort>
    {
        public override ushort ReadJson(JsonReader reader, Type objectType, ushort existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var stringValue = reader.Value.ToString();

            if (string.IsNullOrEmpty(stringValue)) throw new JsonSerializationException();

            // Convert.ToUInt16 with base 16 accepts the "0x" prefix, so "0x01A0" gives 416.
            // Without the prefix the text is read as decimal, so "01A0" throws.
            if (stringValue.ToLower().StartsWith("0x"))
                return Convert.ToUInt16(stringValue, 16);
            else
                return Convert.ToUInt16(stringValue);
        }

        public override void WriteJson(JsonWriter writer, ushort value, JsonSerializer serializer)
        {
            // For example, 416 is written as "0x01A0" and 5 as "0x0005".
            writer.WriteValue(string.Format("{0}{1:X4}", "0x", value));
        }
    }
}
