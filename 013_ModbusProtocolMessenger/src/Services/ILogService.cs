/*
 * Takes the tool's log entries, each a header and a message, as information or as an error.
 */
namespace ModbusProtocolMessenger.Services
{
    public interface ILogService
    {
        void Info(string header, string message);
        void Error(string header, string message);
    }
}
