/*
 * Message that carries a Settings instance to receivers; no sender is set.
 */
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Models;

namespace IOGuide2.Messages
{
    internal class SettingsUpdateMessage : MessageBase
    {
        public Settings Settings { get; }

        public SettingsUpdateMessage(Settings settings)
        {
            this.Settings = settings;
        }
    }
}
