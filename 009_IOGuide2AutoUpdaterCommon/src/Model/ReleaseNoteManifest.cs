/*
 * Holds the app and data release-note sets, both required, and gives this manifest's server key
 * for a vendor, vendor/ReleaseNote.manifest. Manifest takes its versions from the last note of
 * each set.
 */
using IOGuide2.AutoUpdater.Common.Utilities;
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class ReleaseNoteManifest : ManifestBase
    {
        public ReleaseNotes AppReleaseNotes { get; }

        public ReleaseNotes DataReleaseNotes { get; }

        public ReleaseNoteManifest(ReleaseNotes appReleaseNotes, ReleaseNotes dataReleaseNotes)
        {
            AppReleaseNotes = appReleaseNotes ?? throw new ArgumentNullException(nameof(appReleaseNotes));
            DataReleaseNotes = dataReleaseNotes ?? throw new ArgumentNullException(nameof(dataReleaseNotes));
        }

        public static string GetManifestKey(string vendor)
        {
            return FilePathUtility.GetManifestKey(vendor, ManifestType.ReleaseNote);
        }
    }
}
