/*
 * Base for module property trees that keeps firmware version edits apart from other property
 * edits. The tree counts as editable when either flag is set. ApplyChangesTo checks the version
 * first. A changed version is applied only after the user confirms, and in that call the other
 * property edits are skipped. Otherwise the subclass's ApplyPropertyChanges runs when properties
 * are editable.
 */
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using System;

namespace IOGuide2.Models
{
    public abstract class ModulePropertyTreeModel<T> : PropertyTreeModel<T> where T : ISolmetorModule
    {
        public bool IsVersionEditable { get; }

        public bool IsPropertyEditable { get; }

        public CompatibleFWVersionProperty CompatibleFWVersionProperty { get; }

        public ModulePropertyTreeModel(T root, bool isVersionEditable, bool isPropertyEditable) : base(root, isVersionEditable || isPropertyEditable)
        {
            IsVersionEditable = isVersionEditable;
            IsPropertyEditable = isPropertyEditable;
            // The version editor starts from the module and is editable only when the version flag
            // is set.
            CompatibleFWVersionProperty = new CompatibleFWVersionProperty(root, IsVersionEditable);
        }

        public override bool ApplyChangesTo(T module)
        {
            if (module is null)
            {
                throw new ArgumentNullException(nameof(module));
            }

            // Both branches return, so ApplyPropertyChanges never runs in the same call as a
            // version change. Declining the confirmation returns false and leaves the module as it
            // was.
            if (IsVersionEditable && module.FirmwareVersion != CompatibleFWVersionProperty.RawValue)
            {
                if (SingletonBase<AppManager>.This.ConfirmFirmwareVersionChange())
                {
                    ApplyCompatibleFWVersion(module, CompatibleFWVersionProperty.RawValue);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (IsPropertyEditable)
            {
                ApplyPropertyChanges(module);
            }

            return true;
        }

        protected abstract void ApplyPropertyChanges(T module);

        /// <summary>
        /// This is an overridable hook. By default it hands the module and the chosen revision to
        /// the SolutionManager singleton.
        /// </summary>
        public virtual void ApplyCompatibleFWVersion(T module, Revision firmwareVersion)
        {
            SingletonBase<SolutionManager>.This.UpdateVersion(module, firmwareVersion);
        }
    }
}
