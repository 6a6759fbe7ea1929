/*
 * Builds the release-note list once, in the static constructor, and exposes it through
 * AppReleaseNotes only when its latest version equals this assembly's version.
 */
using AutoUpdater.Common.Model;
using System.Reflection;
using System;

namespace IOGuide2
{
    public static class AppReleaseNote
    {
        private static readonly ReleaseNotes s_appReleaseNotes;
        public static ReleaseNotes AppReleaseNotes { get; }

        static AppReleaseNote()
        {
            // The release note should be added with the version in descending order
            s_appReleaseNotes = new ReleaseNotes
            {
                new ReleaseNote(Version.Parse("1.0.0.0"), new DateTime(2025, 5, 19), "- First Release"),
            };

            var version = typeof(AppReleaseNote).Assembly.GetName().Version;

            s_appReleaseNotes.Validate();

            // A mismatch throws inside the static constructor, so the first access to
            // AppReleaseNote raises a TypeInitializationException and AppReleaseNotes is never
            // set.
            if (version != s_appReleaseNotes.LatestVersion)
            {
                throw new Exception("Latest app version does not matched.");
            }
            else
            {
                AppReleaseNotes = s_appReleaseNotes;
            }
        }
    }
}
