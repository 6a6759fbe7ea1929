/*
 * Tree of I/O modules to choose from. The root list gives the series, a series expands to its
 * latest modules, and a module expands to its older versions. Anything else has no children.
 */
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace IOGuide2.Models
{
    public class AddIOSourceTreeModel : TreeModel<IList<IOSeries>>
    {
        public AddIOSourceTreeModel(IList<IOSeries> root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            if (parent == Root)
            {
                // The root's entries are returned as they are. The cases below decide how each
                // entry expands.
                return Root;
            }
            else if (parent is SolmetorIO io)
            {
                return io.OldVersions;
            }
            else if (parent is IOSeries series)
            {
                return series.LatestChildren;
            }

            return default;
        }
    }
}
