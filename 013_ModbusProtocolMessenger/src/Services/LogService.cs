/*
 * Hands each entry to every logger it was built with: the status line and the snackbar.
 */
using ModbusProtocolMessenger.Models;

namespace ModbusProtocolMessenger.Services
{
    internal class LogService : ILogService
    {
        private readonly ILogger[] _loggers;

        public LogService(params ILogger[] loggers)
        {
            _loggers = loggers;
        }

        public void Info(string header, string message) => Write(LogLevel.Info, header, message);

        public void Error(string header, string message) => Write(LogLevel.Error, header, message);

        private void Write(LogLevel level, string header, string message)
        {
            foreach (var logger in _loggers)
            {
                logger.WriteLog(level, header, message);
            }
        }
    }
}
