/*
 * Keeps each item's parent link in step with its membership in a collection owned by Owner. An
 * item that enters by insert or replace is first checked with CheckParent, which throws
 * InvalidOperationException if it refuses, and then gets SetParent. An item that leaves by remove,
 * replace or clear gets ResetParent. Subclasses decide what a parent is through the three abstract
 * hooks.
 */
using System;
using System.Collections.ObjectModel;

namespace Common.SolmetorParam.Collections
{
    // 항목을 넣으면 소유자를 부모로 설정하고, 빼면 해제한다
    public abstract class HierarchicalObservableCollection<TOwner, TItem> : ObservableCollection<TItem>
    {
        public TOwner Owner { get; }

        protected HierarchicalObservableCollection(TOwner owner)
        {
            Owner = owner;
        }

        protected abstract bool CheckParent(TItem item);
        protected abstract void SetParent(TItem item);
        protected abstract void ResetParent(TItem item);

        protected override void InsertItem(int index, TItem item)
        {
            Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, TItem item)
        {
            var old = this[index];
            // Attach runs before the old item is detached, so a rejected new item leaves the slot
            // and the old item's parent as they were.
            Attach(item);
            ResetParent(old);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            ResetParent(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Parents are reset here, before base.ClearItems, because the Reset notification that
            // ClearItems raises does not list the removed items.
            foreach (var item in this)
            {
                ResetParent(item);
            }
            base.ClearItems();
        }

        private void Attach(TItem item)
        {
            if (!CheckParent(item))
            {
                throw new InvalidOperationException($"{item} already has a parent.");
            }
            SetParent(item);
        }
    }
}
