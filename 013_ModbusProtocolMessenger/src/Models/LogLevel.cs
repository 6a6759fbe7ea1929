/*
 * The level of a log entry: a success is shown as information, a failure as an error.
 */
namespace ModbusProtocolMessenger.Models
{
    public enum LogLevel
    {
        Info,
        Error,
    }
}
