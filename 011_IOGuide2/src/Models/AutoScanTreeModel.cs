/*
 * Tells the tree grid the children of each node in the auto-scan result, walking from lists
 * through scan interfaces and scanners down to NA items and their IO lists.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Models;
using System.Collections;

namespace IOGuide2.Models
{
    public class AutoScanTreeModel : TreeModel<object>
    {
        public AutoScanTreeModel(object root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            // Checked first, so a parent that is both a list and one of the interfaces below is
            // shown as a list.
            if(parent is IList list) return list;
            if(parent is IScanner scanner) return scanner.ScannedNAList;
            if(parent is IScanInterface scanInterface) return scanInterface.Scanners;
            if(parent is INAScanItem naScanItem) return naScanItem.IOList;
            return null;
        }
    }
}
