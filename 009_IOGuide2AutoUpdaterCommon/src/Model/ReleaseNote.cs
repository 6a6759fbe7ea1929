/*
 * One release entry: the version is required, the date is stored in JSON as yyyy-MM-dd, and the
 * content may be null.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class ReleaseNote
    {
        [JsonConverter(typeof(JsonConverters.VersionJsonConverter))]
        public Version Version { get; }

        /// <summary>
        /// The time of day is lost on a JSON round trip.
        /// </summary>
        [JsonConverter(typeof(JsonConverters.DateTimeJsonConverter))]
        public DateTime DateTime { get; }

        public string Content { get; }

        public ReleaseNote(Version version, DateTime dateTime, string content)
        {
            Version = version ?? throw new ArgumentNullException(nameof(version));
            DateTime = dateTime;
            Content = content;
        }
    }
}
