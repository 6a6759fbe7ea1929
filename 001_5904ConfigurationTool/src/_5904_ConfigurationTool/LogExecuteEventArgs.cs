/*
 * Event data for one log entry: a LogState plus message, time and trace texts, each of which is an
 * empty string when the caller leaves it out.
 */
namespace _5904_ConfigurationTool
{
    using SelriLio;
    using System;

    public class LogExecuteEventArgs : EventArgs
    {
        public LogExecuteEventArgs(LogState State, string Message = "", string Time = "", string Trace = "")
        {
            this.State = State;
            this.Message = Message;
            this.Trace = Trace;
            this.Time = Time;
        }

        // Properties
        public LogState State { get; set; }

        public string Message { get; set; }

        public string Trace { get; set; }

        public string Time { get; set; }
    }
}
