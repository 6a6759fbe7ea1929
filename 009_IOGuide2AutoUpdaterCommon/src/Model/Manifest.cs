/*
 * Combines the file manifest and the release-note manifest and derives the version manifest from
 * them. AppVersion and DataVersion come from the latest release note of each set. The ignored
 * shortcut properties keep those values and the file lists out of the JSON, so each appears only
 * once, inside its nested manifest.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class Manifest
    {
        [JsonIgnore]
        public Version AppVersion => VersionManifest.AppVersion;

        [JsonIgnore]
        public Version DataVersion => VersionManifest.DataVersion;

        [JsonIgnore]
        public List<HashedFile> AppFiles => FileManifest.AppFiles;

        [JsonIgnore]
        public List<HashedFile> DataFiles => FileManifest.DataFiles;

        public FileManifest FileManifest { get; }

        public VersionManifest VersionManifest { get; }

        public ReleaseNoteManifest ReleaseNoteManifest { get; }
                
        public Manifest(FileManifest fileManifest, ReleaseNoteManifest releaseNoteManifest)
        {
            FileManifest = fileManifest ?? throw new ArgumentNullException(nameof(fileManifest));
            ReleaseNoteManifest = releaseNoteManifest ?? throw new ArgumentNullException(nameof(releaseNoteManifest));
            VersionManifest = new VersionManifest(releaseNoteManifest.AppReleaseNotes.LatestVersion, releaseNoteManifest.DataReleaseNotes.LatestVersion);
        }
    }
}
