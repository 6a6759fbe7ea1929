/*
 * Json.NET converters that store byte arrays as hex strings and Revision values as their string
 * form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.SolmetorParam;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.OptionCollections;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Converters;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public class ByteArrayJsonConverter : JsonConverter<byte[]>
    {
        public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            string stringValue = reader.Value?.ToString();
            // A null or empty JSON value is rejected with ArgumentNullException instead of
            // yielding an empty array.
            if (string.IsNullOrEmpty(stringValue)) throw new ArgumentNullException(nameof(stringValue));

            // ParamUtility.HexStringToByteArray decides which hex formats are accepted.
            return ParamUtility.HexStringToByteArray(stringValue);
        }

        public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
        {
            // The hex text comes from ParamUtility.ByteArrayToHexString, the same helper family
            // ReadJson uses.
            writer.WriteValue(ParamUtility.ByteArrayToHexString(value));
        }
    }

    public class RevisionJsonConverter : JsonConverter<Revision>
    {
        public override Revision ReadJson(JsonReader reader, Type objectType, Revision existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The token is read as text and handed to Revision.Parse, so it must hold text that
            // Parse accepts, such as what WriteJson writes.
            return Revision.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, Revision value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
