/*
 * Stores an IPAddress as its text form and parses it back, mapping a JSON null to a null address.
 */
using Newtonsoft.Json;
using System.Net;

namespace IOGuide2.Core.Models
{
    public class IPAddressJsonConverter : JsonConverter<IPAddress>
    {
        public override IPAddress ReadJson(JsonReader reader, System.Type objectType, IPAddress existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // IPAddress.Parse throws FormatException on text that is not a valid address.
            return reader.Value == null ? null : IPAddress.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, IPAddress value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
