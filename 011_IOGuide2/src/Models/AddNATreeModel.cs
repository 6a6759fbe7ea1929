/*
 * Tree of network adapters to choose from, built over an untyped root whose entries form the top
 * level. A category expands to its series list, a series to its latest adapters, and an adapter to
 * its older versions. Any other node returns null.
 */
using Common.Controls.TreeGridControl;
using System.Collections;
using System.Collections.Generic;
using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    public class AddNATreeModel : TreeModel<IEnumerable>
    {
        public AddNATreeModel(IEnumerable root) : base(root)
        {
        }

        public override IEnumerable GetChildren(object parent)
        {
            // This compares references, so only the exact root object returns the top level.
            if (parent == Root)
            {
                return Root;
            }
            else if (parent is SolmetorNA na)
            {
                return na.OldVersions;
            }
            else if (parent is NASeries series)
            {
                return series.LatestChildren;
            }
            else if (parent is NASeriesCategory category)
            {
                return category.SeriesList;
            }

            return default;
        }
    }
}
