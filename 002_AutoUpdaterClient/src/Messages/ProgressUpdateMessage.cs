/*
 * Carries progress as a count out of a total; MainWindowViewModel takes Maximum and then Value
 * from it when it arrives.
 */
using AutoUpdater.Client.Utilities;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.Messages
{
    public class ProgressUpdateMessage : MessageBase
    {
        public int Value { get; }

        public int Maximum { get; }

        public ProgressUpdateMessage(int value, int maximum)
        {
            this.Value = value;
            this.Maximum = maximum;
        }

        public static void Send(int value, int maximum)
        {
            new ProgressUpdateMessage(value, maximum).Send();
        }
    }
}
