/*
 * Lists the hashed files of the app part and of the data part, both required to be non-null, and
 * gives this manifest's server key for a vendor, vendor/File.manifest.
 */
using IOGuide2.AutoUpdater.Common.Utilities;
using System;
using System.Collections.Generic;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class FileManifest : ManifestBase
    {
        public List<HashedFile> AppFiles { get; }

        public List<HashedFile> DataFiles { get; }

        public FileManifest(List<HashedFile> appFiles, List<HashedFile> dataFiles)
        {
            AppFiles = appFiles ?? throw new ArgumentNullException(nameof(appFiles));
            DataFiles = dataFiles ?? throw new ArgumentNullException(nameof(dataFiles));
        }

        public static string GetManifestKey(string vendor)
        {
            return FilePathUtility.GetManifestKey(vendor, ManifestType.File);
        }
    }
}
