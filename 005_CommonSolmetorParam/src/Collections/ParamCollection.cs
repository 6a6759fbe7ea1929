using System.Collections.ObjectModel;

namespace Common.SolmetorParam.Collections
{
    public class ParamCollection : ObservableCollection<IParam>
    {
        public IParam Owner { get; }

        public ParamCollection(IParam owner)
        {
            Owner = owner;
        }

        protected override void InsertItem(int index, IParam item)
        {
            SetParent(item, Owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, IParam item)
        {
            SetParent(this[index], null);
            SetParent(item, Owner);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            SetParent(this[index], null);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                SetParent(item, null);
            }
            base.ClearItems();
        }

        private void SetParent(IParam item, IParam parent)
        {
            if (item is IParamInternal param && (parent != null || param.Parent == Owner))
            {
                param.Parent = parent;
            }
        }
    }
}
