/*
 * Launch options read by the CommandLine parser. ProcessType is required and defaults to IOGuide2,
 * ParentID defaults to 0, and Title is optional.
 */
using CommandLine;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.CommandLines
{
    public class ProcessCommandLine : CommandLineBase
    {
        [Option("Title")]
        public string Title { get; set; }

        [Option("ParentID")]
        public int ParentID { get; set; } = 0;

        [Option("ProcessType", Required = true)]
        public ProcessType ProcessType { get; set; } = ProcessType.IOGuide2;

        public ProcessCommandLine() { }

        /// <summary>
        /// Sets the same three options directly, without parsing.
        /// </summary>
        public ProcessCommandLine(string title, ProcessType processType, int parentID)
        {
            Title = title;
            ProcessType = processType;
            ParentID = parentID;
        }
    }
}
