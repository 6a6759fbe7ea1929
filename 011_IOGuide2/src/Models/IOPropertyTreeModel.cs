/*
 * Property tree for an I/O module. When properties are editable it builds editors for process
 * image logging and for the data size. It builds a primary power editor only when the module
 * allows power redundancy. Any editor not built stays null and is removed from the root children.
 * ApplyPropertyChanges writes back each editor that exists.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class IOPropertyTreeModel : ModulePropertyTreeModel<SolmetorIO>
    {
        public ISpecParam IODataSizeProperty { get; }

        public PrimaryPowerSettingProperty PrimaryPowerSettingProperty { get; }

        public ProcessImageLoggingProperty ProcessImageLoggingProperty { get; }

        public IOPropertyTreeModel(SolmetorIO io, bool isVersionEditable, bool isPropertyEditable) : base(io, isVersionEditable, isPropertyEditable)
        {
            if (IsPropertyEditable)
            {
                if (io.AllowPowerRedundancy)
                {
                    PrimaryPowerSettingProperty = new PrimaryPowerSettingProperty(io.PrimaryPowerSetting);
                }
                // GetEditProperty may return null. In that case the null check below falls back to
                // the read-only row.
                IODataSizeProperty = io.IODataSize.GetEditProperty();
                ProcessImageLoggingProperty = new ProcessImageLoggingProperty(io.ProcessImageLogging);
            }
            // This is reached with null when properties are read-only or when the data size gave
            // no edit property. The module's own data size row is then shown.
            if (IODataSizeProperty is null)
            {
                IODataSizeProperty = io.IODataSizeProperty;
            }
        }

        protected override void ApplyPropertyChanges(SolmetorIO io)
        {
            // A null editor means no edit was possible, so the module's current value is kept.
            if (PrimaryPowerSettingProperty is not null)
            {
                io.PrimaryPowerSetting = PrimaryPowerSettingProperty.RawValue;
            }
            if (ProcessImageLoggingProperty is not null)
            {
                io.ProcessImageLogging = ProcessImageLoggingProperty.RawValue;
            }
            // The read-only fallback row fails this type test, so nothing is written for it.
            if (IODataSizeProperty is IIODataSizeEditProperty iODataSizeEditProperty)
            {
                // A data size that is not IVariableDataSize is left unchanged, even when an edit
                // property exists.
                if (io.IODataSize is IVariableDataSize variableDataSize)
                {
                    // The old description is captured before SetValue changes the size. It is then
                    // passed to InvokeUpdatedAction, so the update callback receives the state
                    // from before the change.
                    var prevDescription = variableDataSize.Description;
                    iODataSizeEditProperty.SetValue(variableDataSize);
                    variableDataSize.InvokeUpdatedAction(prevDescription);
                }
            }
        }

        public override IEnumerable GetRootChildren()
        {
            var children = new List<ISpecParam>
            {
                Root.CautionProperty,
                Root.ModelNameProperty,
                CompatibleFWVersionProperty,
                IODataSizeProperty,
                Root.ParameterSizeProperty,
                Root.ModuleSizeProperty,
                Root.FieldPowerProperty,
                Root.PowerExpansionProperty,
                Root.IOPowerDissipationProperty,
                PrimaryPowerSettingProperty,
                ProcessImageLoggingProperty,
            };
            children.AddRange(Root.ExtraProperties);
            // Rows that were not built are null when properties are read-only or power redundancy
            // is not allowed, so this removes them.
            children.RemoveAll(x => x == null);
            return children;
        }
    }
}
