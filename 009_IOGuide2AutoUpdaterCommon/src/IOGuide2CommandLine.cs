/*
 * Holds the options the main application accepts, all optional and defaulting to null or false,
 * and formats them back into argument text with the CommandLine parser.
 */
using CommandLine;
using System;

namespace IOGuide2.AutoUpdater.Common
{
    public class IOGuide2CommandLine : CommandLineBase
    {
        [Option("Project", Required = false)]
        public string Project { get; set; } = null;

        [Option("AppVersion")]
        public Version AppVersion { get; set; } = null;

        [Option("DataVersion")]
        public Version DataVersion { get; set; } = null;

        /// <summary>
        /// A bool option is a switch, so its presence means true.
        /// </summary>
        [Option("LaunchedByAutoUpdater")]
        public bool LaunchedByAutoUpdater { get; set; } = false;
        
        [Option("UpdateError")]
        public string UpdateError { get; set; } = null;

        public override string ToString()
        {
            return Parser.Default.FormatCommandLine(this);
        }
    }
}
