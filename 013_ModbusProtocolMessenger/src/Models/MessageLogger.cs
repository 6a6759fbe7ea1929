/*
 * Keeps the latest log entry as one line of text that views can bind to; each WriteLog replaces it
 * whatever the level.
 */
using Caliburn.Micro;

namespace ModbusProtocolMessenger.Models
{
    internal class MessageLogger : PropertyChangedBase, ILogger
    {
        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyOfPropertyChange();
            }
        }

        public void WriteLog(LogLevel level, string header, string message)
        {
            // Carriage returns are dropped and line feeds become spaces, so "a\r\nb" shows as "a
            // b".
            Message = $"{header} : {message.Replace("\r", string.Empty).Replace("\n", " ")}";
        }
    }
}
