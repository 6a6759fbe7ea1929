using System.Collections.Generic;
using CommandLine;

namespace IOGuide2.Utilities
{
    public static class CommandLineUtility
    {
        /// <summary>
        /// Parses the options of <typeparamref name="T"/> and skips the options of the other command lines
        /// the same arguments carry; arguments that don't parse give the defaults.
        /// </summary>
        public static T Parse<T>(IEnumerable<string> args) where T : new()
        {
            using var parser = new Parser(settings => settings.IgnoreUnknownArguments = true);
            return parser.ParseArguments<T>(args) is Parsed<T> parsed ? parsed.Value : new T();
        }
    }
}
