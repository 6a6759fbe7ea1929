/*
 * Carries a new heading for the progress window; MainWindowViewModel copies Header into its own
 * Header, which starts as the localized "UpdateInProgress" text.
 */
using AutoUpdater.Client.Utilities;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.Messages
{
    public class HeaderUpdateMessage : MessageBase
    {
        public string Header { get; }

        public HeaderUpdateMessage(string header)
        {
            this.Header = header;
        }

        public static void Send(string header)
        {
            new HeaderUpdateMessage(header).Send();
        }
    }
}
