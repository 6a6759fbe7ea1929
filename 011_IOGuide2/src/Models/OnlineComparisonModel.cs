/*
 * Builds the comparison tree. A project lists its NA items, and each NA or IO comparison item is
 * split into labelled category nodes holding parameter, IO expansion slot or process image
 * entries. Category names come from the UI language table, and categories with nothing to show are
 * left out.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    /// <summary>
    /// Grouping node with a display name, an icon key and its own child collection, which
    /// GetChildren returns as is.
    /// </summary>
    public class TreeModelCategory
    {
        public string Name { get; }
        public string Icon { get; }
        public IEnumerable Children { get; } 

        public TreeModelCategory(string name, string icon, IEnumerable children)
        {
            Name = name;
            Icon = icon;
            Children = children;
        }
    }

    public class OnlineComparisonTreeModel : TreeModel<IComparisonItem>
    {
        public OnlineComparisonTreeModel(IComparisonItem comparisonItem) : base(comparisonItem)
        {
        }


        public override IEnumerable GetChildren(object parent)
        {
            if (parent is TreeModelCategory tmc)
                return tmc.Children;
            if (parent is ProjectComparisonItem pci)
                return pci.NAItems;
            if (parent is NAComparisonItem nci)
            {
                var naChildren = new List<object>(){ CreateParameterCategory(nci.ParamItems),
                CreateIOExpansionSlotCategory(nci.IOItems)
                    };
                // Removes the categories the helpers returned as null; e.g. an NA without
                // parameter items shows only the expansion slot node.
                naChildren.RemoveAll(x => x == null);
                return naChildren;
            }
            if (parent is IOComparisonItem ioci)
            {
                var ioChildren = new List<object>()
                { CreateProcessImageCategory(ioci),
                    CreateParameterCategory(ioci.ParamItems)
                };
                ioChildren.RemoveAll(x => x == null);
                return ioChildren;
            }

            return null;
        }

        private TreeModelCategory CreateProcessImageCategory(IOComparisonItem ioComparisonItem)
        {
            // No process image node unless sizes were compared; otherwise it holds the input size
            // and output size entries.
            if (ioComparisonItem.IOSizeCompared == false) return null;
            var list = new List<object>() { ioComparisonItem.InputSize, ioComparisonItem.OutputSize };
            return new TreeModelCategory(LanguageManager.This.UI["View.ProcessImage.Title"], "ProcessImageIcon", list);
        }
        private TreeModelCategory CreateParameterCategory(IList children)
        {
            // A null or empty list yields no category.
            if(children != null && children.Count > 0)
                return new TreeModelCategory(LanguageManager.This.UI["View.Parameter.Title"], "ParameterIcon", children);
            return null;
        }
        private TreeModelCategory CreateIOExpansionSlotCategory(IList children) 
            => new TreeModelCategory(LanguageManager.This.UI["Model.IOExpansionSlot.Name"], "IOExpansionSlotIcon", children);
    }
}
