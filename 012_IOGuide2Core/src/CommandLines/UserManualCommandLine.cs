/*
 * Launch options with a required Language and an optional Bookmark, both nullable strings.
 */
using CommandLine;
using IOGuide2.AutoUpdater.Common;

namespace IOGuide2.Core.CommandLines
{
    public class UserManualCommandLine : CommandLineBase
    {
        [Option("Language", Required = true)]
        public string? Language { get; }

        [Option("Bookmark")]
        public string? Bookmark { get; }

        public UserManualCommandLine() { }

        /// <summary>
        /// The properties are get-only, so only this constructor assigns them here.
        /// </summary>
        public UserManualCommandLine(string language, string bookmark)
        {
            Language = language;
            Bookmark = bookmark;
        }
    }
}
