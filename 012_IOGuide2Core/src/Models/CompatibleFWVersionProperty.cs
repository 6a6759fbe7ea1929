/*
 * Combo-box parameter holding a module's firmware revision, starting at the module's current
 * firmware version and offering the revisions listed in its repository data.
 */
using System.Runtime.InteropServices;
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class CompatibleFWVersionProperty : SpecParam<Revision>
    {
        /// <summary>
        /// Reports 2 bytes, the size of ushort, not the size of Revision.
        /// </summary>
        public override int Length => Marshal.SizeOf(typeof(ushort));

        public CompatibleFWVersionProperty(ISolmetorModule module, bool isEditale) : base(
            LanguageManager.This?.UI["Common.Text.CompatibleFWVersion"], module.FirmwareVersion)
        {
            IsEditable = isEditale;
            Representation = Representation.ComboBox;
            EnumSet = module.RepositoryValue.FirmwareVersionEnumSet;
        }
    }
}
