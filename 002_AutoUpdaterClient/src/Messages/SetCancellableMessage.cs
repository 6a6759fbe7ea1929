/*
 * Says whether the update may be cancelled now; App's Closing handler cancels only while
 * IsCancellable, set from this, is true.
 */
using AutoUpdater.Client.Utilities;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.Messages
{
    public class SetCancellableMessage : MessageBase
    {
        public bool IsCancellable { get; }

        public SetCancellableMessage(bool cancellable)
        {
            this.IsCancellable = cancellable;
        }

        public static void Send(bool cancellable)
        {
            new SetCancellableMessage(cancellable).Send();
        }
    }
}
