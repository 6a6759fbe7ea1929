/*
 * The action queue between the window's click handlers and its worker thread: a click queues one
 * MESSAGE_ACT and sets NewItemEvent; the worker waits on EventArray, where index 0 is NewItemEvent
 * and index 1 is StopEvent, which Window_Close sets to end the worker. Q is locked by both sides.
 */
using System.Collections.Generic;
using System.Threading;
using SelriLio;

namespace _5904_ConfigurationTool
{
    public class EventMessage
    {
        public EventMessage()
        {
            Q = new Queue<MESSAGE_ACT>();
            NewItemEvent = new ManualResetEvent(false);
            StopEvent = new ManualResetEvent(false);
            EventArray = new WaitHandle[] { NewItemEvent, StopEvent };
        }

        public Queue<MESSAGE_ACT> Q { get; }
        public ManualResetEvent NewItemEvent { get; }
        public ManualResetEvent StopEvent { get; }
        public WaitHandle[] EventArray { get; }
    }
}
