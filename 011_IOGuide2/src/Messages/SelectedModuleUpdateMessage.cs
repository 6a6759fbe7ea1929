/*
 * Message that carries the selected module, which may be null; no sender is passed to the base
 * class.
 */
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Models;

namespace IOGuide2.Messages
{
    internal class SelectedModuleUpdateMessage : MessageBase
    {
        public ISolmetorModule? Module { get; }

        public SelectedModuleUpdateMessage(ISolmetorModule? module)
        {
            this.Module = module;
        }
    }
}
