/*
 * Holds one entry of the message log: its level, code, source, a message kept on a single line,
 * optional detail text and a stack trace, all stamped with the local time at construction. The
 * shorter constructor leaves Source and Message unset. The longer one chains to it and then fills
 * both, so the timestamp and detail are always set first.
 */
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using System;
using System.Text;

namespace IOGuide2.Models
{
    public class SolmetorLog
    {
        private string _message;

        private readonly string _innerMessage;

        public DateTime DateTime { get; }

        public MessageLevel Level { get; }

        public Enum MessageCode { get; }

        public string Source { get; internal set; }

        public string Message
        {
            get
            {
                return _message;
            }
            internal set
            {
                // The message is flattened on every set, so Message never holds line breaks. Only
                // InnerMessage can add them, by appending the detail text.
                _message = StringUtility.ToSingleLine(value);
            }
        }

        public string InnerMessage
        {
            get
            {
                var sb = new StringBuilder(Message);
                // Without detail text the result is just Message. With detail, the detail follows
                // Message on a new line.
                if (!string.IsNullOrEmpty(_innerMessage))
                {
                    sb.AppendLine();
                    sb.Append(_innerMessage);
                }

                return sb.ToString();
            }
        }

        public string StackTrace { get; }

        public SolmetorLog(MessageLevel level, Enum messageCode, string innerMessage = null, string stackTrace = null)
        {
            Level = level;
            MessageCode = messageCode;
            _innerMessage = innerMessage;
            StackTrace = stackTrace;
            // This is local time taken at construction, not the time the event happened.
            DateTime = DateTime.Now;
        }

        public SolmetorLog(MessageLevel level, Enum messageCode, string source, string message, string innerMessage = null, string stackTrace = null) : this(level, messageCode, innerMessage, stackTrace)
        {
            Source = source;
            Message = message;
        }
    }
}
