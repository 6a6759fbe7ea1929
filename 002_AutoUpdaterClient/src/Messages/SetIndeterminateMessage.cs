/*
 * Sets the window's IsIndeterminate, which MainWindowViewModel starts as true, so progress shows
 * no count until this turns it off.
 */
using AutoUpdater.Client.Utilities;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.Messages
{
    public class SetIndeterminateMessage : MessageBase
    {
        public bool IsIndeterminate { get; }

        public SetIndeterminateMessage(bool indeterminate)
        {
            this.IsIndeterminate = indeterminate;
        }

        public static void Send(bool indeterminate)
        {
            new SetIndeterminateMessage(indeterminate).Send();
        }
    }
}
