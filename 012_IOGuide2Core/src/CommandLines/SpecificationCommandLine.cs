/*
 * Launch options with a required Path and an optional Fragment, both nullable strings.
 */
using CommandLine;
using IOGuide2.AutoUpdater.Common;

namespace IOGuide2.Core.CommandLines
{
    public class SpecificationCommandLine : CommandLineBase
    {
        [Option("Path", Required = true)]
        public string? Path { get; }

        [Option("Fragment")]
        public string? Fragment { get; }

        public SpecificationCommandLine() { }

        /// <summary>
        /// Get-only properties, so this constructor is the only code shown that sets them.
        /// </summary>
        public SpecificationCommandLine(string path, string fragment)
        {
            Path = path;
            Fragment = fragment;
        }
    }
}
