/*
 * Generic base that feeds a tree grid with a model's properties. The root's children come from the
 * subclass, and any IParam node expands to its own Children. The non-generic interface method
 * casts to T, so passing a model of another type throws InvalidCastException.
 */
using Common.Controls.TreeGridControl;
using Common.SolmetorParam;
using IOGuide2.Core.Models;
using System.Collections;

namespace IOGuide2.Models
{
    public abstract class PropertyTreeModel<T> : TreeModel<T>, IPropertyTreeModel where T : ISolmetorModel
    {
        public ISolmetorModel Model => Root;

        public bool IsEditable { get; }

        public PropertyTreeModel(T root, bool isEditable) : base(root)
        {
            IsEditable = isEditable;
        }

        public bool ApplyChanges()
        {
            return ApplyChangesTo(Root);
        }

        public abstract bool ApplyChangesTo(T model);

        public override IEnumerable GetChildren(object parent)
        {
            // Equals is called on parent, so a null parent throws. Anything that is neither the
            // root nor an IParam returns null, meaning no children.
            if (parent.Equals(Root))
            {
                return GetRootChildren();
            }
            else if (parent is IParam param)
            {
                return param.Children;
            }

            return default;
        }

        public abstract IEnumerable GetRootChildren();

        bool IPropertyTreeModel.ApplyChangesTo(ISolmetorModel model)
        {
            return ApplyChangesTo((T)model);
        }
    }
}
