/*
 * Three log severities: Info, Warning and Error.
 */
namespace IOGuide2.Core.Models
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
    }
}
