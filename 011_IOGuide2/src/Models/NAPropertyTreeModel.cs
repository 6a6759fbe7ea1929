/*
 * Property tree for a network adapter. When properties are editable, the communication bus row is
 * a CommBusProperty editor built from the adapter. Otherwise the adapter's own bus type property
 * is shown. Applying property changes copies the editor's chosen bus into the adapter and then
 * calls CleanUp on the editor.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class NAPropertyTreeModel : ModulePropertyTreeModel<SolmetorNA>
    {
        public ISpecParam CommBusProperty { get; }

        public NAPropertyTreeModel(SolmetorNA na, bool isVersionEditable, bool isPropertyEditable) : base(na, isVersionEditable, isPropertyEditable)
        {
            if (IsPropertyEditable)
            {
                CommBusProperty = new CommBusProperty(na);
            }
            else
            {
                CommBusProperty = na.CommBusTypeProperty;
            }
        }

        /// <summary>
        /// Only the CommBusProperty editor needs cleanup. With the adapter's own property this does
        /// nothing. ApplyPropertyChanges also calls it as its last step.
        /// </summary>
        public void CleanUp()
        {
            if (CommBusProperty is CommBusProperty commBusProperty)
            {
                commBusProperty.CleanUp();
            }
        }

        protected override void ApplyPropertyChanges(SolmetorNA na)
        {
            if (CommBusProperty is CommBusProperty commBusProperty)
            {
                // The editor's CommBus is read and set on the adapter before CleanUp runs on the
                // line below.
                na.SetCommBus(commBusProperty.CommBus);
            }
            CleanUp();
        }

        public override IEnumerable GetRootChildren()
        {
            var children = new List<ISpecParam>
            {
                Root.CautionProperty,
                Root.ModelNameProperty,
                CompatibleFWVersionProperty,
                CommBusProperty,
                Root.MaxDataSizeProperty,
                Root.MaxExpansionProperty,
                Root.ModuleSizeProperty,
                Root.CurrentForIOProperty,
                Root.PowerDissipationProperty,
                Root.IOPowerDissipationProperty,

            };
            // The adapter's extra properties follow the fixed rows. Null entries from either part
            // are then dropped, so the grid gets no empty rows.
            children.AddRange(Root.ExtraProperties);
            children.RemoveAll(x => x == null);
            return children;
        }
    }
}
