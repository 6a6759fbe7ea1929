/*
 * Carries the application and data versions as a manifest, each serialized as a dotted string, and
 * supplies a vendor's version-manifest key.
 */
using IOGuide2.AutoUpdater.Common.Utilities;
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class VersionManifest : ManifestBase
    {
        [JsonConverter(typeof(JsonConverters.VersionJsonConverter))]
        public Version AppVersion { get; }

        [JsonConverter(typeof(JsonConverters.VersionJsonConverter))]
        public Version DataVersion { get; }

        /// <summary>
        /// Both versions are required, and a null for either throws ArgumentNullException.
        /// </summary>
        public VersionManifest(Version appVersion, Version dataVersion)
        {
            AppVersion = appVersion ?? throw new ArgumentNullException(nameof(appVersion));
            DataVersion = dataVersion ?? throw new ArgumentNullException(nameof(dataVersion));
        }

        /// <summary>
        /// The key is built by FilePathUtility with ManifestType.Version.
        /// </summary>
        public static string GetManifestKey(string vendor)
        {
            return FilePathUtility.GetManifestKey(vendor, ManifestType.Version);
        }
    }
}
