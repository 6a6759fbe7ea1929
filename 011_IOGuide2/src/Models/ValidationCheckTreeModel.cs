/*
 * Shapes the validation-check tree: a project lists its NA items, an NA lists the entries of its
 * IO expansion slot, and every other node is a leaf.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Models;
using System.Collections;

namespace IOGuide2.Models
{
    public class ValidationCheckTreeModel : TreeModel<ISolmetorModel>
    {
        public ValidationCheckTreeModel(ISolmetorModel model) : base(model)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            if (parent is Project project)
                return project.NAList;

            if (parent is SolmetorNA na)
                return na.IOExpansionSlot;

            return null;
        }
    }
}
