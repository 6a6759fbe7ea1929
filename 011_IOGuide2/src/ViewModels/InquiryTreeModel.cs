/*
 * Tree model in which any sequence of InquiryItem is its own child list, and every other object,
 * such as a single item, is a leaf with no children.
 */
using System.Collections;
using System.Collections.Generic;

using IOGuide2.Core.Models;
using IOGuide2.Services;

using Common.Controls.TreeGridControl;

namespace IOGuide2.ViewModels;

public class InquiryTreeModel : TreeModel<IEnumerable<InquiryItem>>
{
    public InquiryTreeModel(IEnumerable<InquiryItem> root) : base(root)
    {
    }

    public override IEnumerable? GetChildren(object parent)
    {
        if (parent is IEnumerable<InquiryItem> children)
        {
            return children;
        }
        else
        {
            return null;
        }
    }
}
