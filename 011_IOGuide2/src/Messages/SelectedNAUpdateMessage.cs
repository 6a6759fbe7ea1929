/*
 * Message that carries the selected SolmetorNA; it is created without a sender.
 */
using IOGuide2.Core.Models;
using GalaSoft.MvvmLight.Messaging;

namespace IOGuide2.Messages
{
    internal class SelectedNAUpdateMessage : MessageBase
    {
        public SolmetorNA? NA { get; }

        public SelectedNAUpdateMessage(SolmetorNA na)
        {
            this.NA = na;
        }
    }
}
