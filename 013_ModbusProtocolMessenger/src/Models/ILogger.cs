/*
 * A sink for log entries; the log service hands every entry to each registered logger.
 */
namespace ModbusProtocolMessenger.Models
{
    public interface ILogger
    {
        void WriteLog(LogLevel level, string header, string message);
    }
}
