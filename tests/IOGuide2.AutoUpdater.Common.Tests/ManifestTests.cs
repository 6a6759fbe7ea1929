/*
 * Checks the updater's manifest types the way a client reads them: each manifest is written with
 * its own Serialize, read back with Json.NET and compared field by field. The server key helpers
 * are checked against literal paths, and release-note validation is checked on an ascending list,
 * an empty one and a descending one. The Notes helper builds the version-ordered release notes
 * that both the manifests and the validation test use.
 */
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.AutoUpdater.Common.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace IOGuide2.AutoUpdater.Common.Tests
{
    public class ManifestTests
    {
        /// <summary>
        /// Adds one note per version in argument order, all dated 2025-01-02 with content "note "
        /// plus the version, so the argument order is the order that Validate sees.
        /// </summary>
        static ReleaseNotes Notes(params string[] versions)
        {
            var notes = new ReleaseNotes();
            foreach (var v in versions) notes.Add(v, "2025-01-02", "note " + v);
            return notes;
        }

        [Fact]
        public void ManifestsRoundTripAsTheClientReadsThem()
        {
            var files = new FileManifest(
                new List<HashedFile> { new HashedFile("IOGuide2.exe", new byte[] { 1, 2, 3 }), new HashedFile(@"sub\a.dll", new byte[] { 9 }) },
                new List<HashedFile> { new HashedFile("Version", new byte[] { 4, 5 }) });
            var readFiles = JsonConvert.DeserializeObject<FileManifest>(files.Serialize());
            Assert.Equal(new[] { "IOGuide2.exe", @"sub\a.dll" }, readFiles.AppFiles.Select(f => f.FilePath));
            Assert.Equal(new byte[] { 1, 2, 3 }, readFiles.AppFiles[0].Hash);
            Assert.Equal(new byte[] { 4, 5 }, readFiles.DataFiles.Single().Hash);

            var version = JsonConvert.DeserializeObject<VersionManifest>(new VersionManifest(new Version(2, 0, 7, 1), new Version(1, 2)).Serialize());
            Assert.Equal(new Version(2, 0, 7, 1), version.AppVersion);
            Assert.Equal(new Version(1, 2), version.DataVersion);

            var notes = JsonConvert.DeserializeObject<ReleaseNoteManifest>(new ReleaseNoteManifest(Notes("2.0.0.0", "2.0.1.0"), Notes("1.0")).Serialize());
            Assert.Equal(new Version(2, 0, 1, 0), notes.AppReleaseNotes.LatestVersion);
            Assert.Equal(new DateTime(2025, 1, 2), notes.AppReleaseNotes.LatestReleaseNote.DateTime);
            Assert.Equal("note 1.0", notes.DataReleaseNotes.LatestReleaseNote.Content);
            // The combined manifest reports the data version from the single 1.0 entry in the data
            // release notes.
            Assert.Equal(new Version(1, 0), new Manifest(readFiles, notes).DataVersion);
        }

        [Fact]
        public void ServerKeys()
        {
            // A key is the given prefix, a slash and the manifest kind; the object key puts the
            // update type and the full four-part version between the prefix and the file name.
            Assert.Equal("Evnedor/File.manifest", FileManifest.GetManifestKey("Evnedor"));
            Assert.Equal("Evnedor/Version.manifest", VersionManifest.GetManifestKey("Evnedor"));
            Assert.Equal("Evnedor/ReleaseNote.manifest", ReleaseNoteManifest.GetManifestKey("Evnedor"));
            Assert.Equal("Evnedor/App/2.0.7.1/IOGuide2.exe", FilePathUtility.GetObjectKey(FilePathUtility.GetObjectKey("Evnedor", UpdateType.App, new Version(2, 0, 7, 1)), "IOGuide2.exe"));
        }

        [Fact]
        public void ValidateRefusesEmptyOrUnorderedNotes()
        {
            Notes("1.0", "1.1").Validate();
            // Assert.Throws<Exception> passes only for an exception of exactly type Exception, not
            // a subclass, so Validate must throw the base type for both the empty and the
            // descending list.
            Assert.Throws<Exception>(() => Notes().Validate());
            Assert.Throws<Exception>(() => Notes("1.1", "1.0").Validate());
        }
    }
}
