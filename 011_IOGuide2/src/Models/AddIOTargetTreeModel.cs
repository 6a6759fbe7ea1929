/*
 * Tree for the target side of adding I/O modules. The network adapter node is the root, its I/O
 * list is the only level of children, and every other node has none.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class AddIOTargetTreeModel : TreeModel<NATreeViewNode>
    {
        public AddIOTargetTreeModel(NATreeViewNode root) : base(root)
        {

        }

        public override IEnumerable GetChildren(object parent)
        {
            // == compares references here, so only the exact root object expands.
            if (parent == Root)
            {
                return Root.IOList;
            }

            return default;
        }
    }
}
