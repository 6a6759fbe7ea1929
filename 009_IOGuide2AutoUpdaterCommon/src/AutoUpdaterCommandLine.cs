using CommandLine;
using System;

namespace IOGuide2.AutoUpdater.Common
{
    public class AutoUpdaterCommandLine : CommandLineBase
    {
        /// <summary>
        /// A missing required option makes parsing fail; CultureName is the only optional one here.
        /// </summary>
        [Option("ProcessId", Required = true)]
        public int ProcessId { get; set; }

        [Option("ServerURL", Required = true)]
        public string ServerURL { get; set; }
        
        [Option("Vendor", Required = true)]
        public string Vendor { get; set; }

        [Option("CultureName", Required = false)]
        public string CultureName { get; set; }

        [Option("LogPath", Required = true)]
        public string LogPath { get; set; }

        [Option("UpdatePath", Required = true)]
        public string UpdatePath { get; set; }
        
        [Option("AppFileName", Required = true)]
        public string AppFileName { get; set; }

        /// <summary>
        /// Four Version options carry the current and latest versions of both the app and the data.
        /// </summary>
        [Option("AppCurrentVersion", Required = true)]
        public Version AppCurrentVersion { get; set; }

        [Option("DataCurrentVersion", Required = true)]
        public Version DataCurrentVersion { get; set; }

        [Option("AppLatestVersion", Required = true)]
        public Version AppLatestVersion { get; set; }

        [Option("DataLatestVersion", Required = true)]
        public Version DataLatestVersion { get; set; }

        public override string ToString()
        {
            return Parser.Default.FormatCommandLine(this);
        }
    }
}
