/*
 * Gives every derived options class a ToString that writes its option values as command-line text.
 */
using CommandLine;

namespace IOGuide2.AutoUpdater.Common
{
    public abstract class CommandLineBase : ICommandLine
    {
        public override string ToString()
        {
            return Parser.Default.FormatCommandLine(this);
        }
    }
}
