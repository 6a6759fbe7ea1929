/*
 * Carries one line of status text; MainWindowViewModel shows it as Status, which is null until the
 * first message arrives.
 */
using AutoUpdater.Client.Utilities;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.Messages
{
    public class StatusUpdateMessage : MessageBase
    {
        public string Status { get; }

        public StatusUpdateMessage(string status)
        {
            this.Status = status;
        }

        public static void Send(string status)
        {
            new StatusUpdateMessage(status).Send();
        }
    }
}
