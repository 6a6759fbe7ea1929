/*
 * Message that sends a selection to be synced, along with its sender.
 */
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Models;

namespace IOGuide2.Messages
{
    internal class SelectionSyncMessage : MessageBase
    {
        public object? Item { get; }

        public SelectionSyncMessage(object? sender, object item) : base(sender)
        {
            // An IComponent item is dropped and Item stays null, so receivers see no selection.
            if (item is IComponent)
            {
                return;
            }

            this.Item = item;
        }
    }
}
