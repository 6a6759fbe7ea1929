/*
 * Message that sends a selected item, which may be null, with its sender through the MvvmLight
 * messenger.
 */
using GalaSoft.MvvmLight.Messaging;


namespace IOGuide2.Messages
{
    internal class SelectedItemUpdateMessage : MessageBase
    {
        public object? Item { get; }

        public SelectedItemUpdateMessage(object? sender, object? item) : base(sender)
        {
            this.Item = item;
        }
    }
}
