/*
 * Tree items for an adapter and its expansion slots, each carrying a validation code and raising
 * change notifications. An adapter node builds child nodes from its adapter's slot modules. Each
 * time that child collection changes, the configuration check runs again over the adapter and all
 * its modules. The resulting codes are written back to the adapter node and, by position, to each
 * child, and every child's name is refreshed because slot numbers depend on order.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using Common.SolmetorParam.Collections;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    internal interface ITreeViewNode
    {
        string Name { get; }

        ISolmetorModule Module { get; }
    }

    public abstract class TreeViewNode<TModule, TValidationCodes> : ViewModelBase, ITreeViewNode where TModule : class, ISolmetorModule where TValidationCodes : Enum
    {
        private TValidationCodes _validationError;

        public abstract string Name { get; }

        public abstract bool HasValidationError { get; }

        ISolmetorModule ITreeViewNode.Module => Module;

        public TModule Module { get; }

        public TValidationCodes ValidationError
        {
            get => _validationError;
            internal set
            {
                // HasValidationError is derived from this value, so its change is raised only when
                // the code actually changed.
                if (Set(ref _validationError, value))
                    RaisePropertyChanged(nameof(HasValidationError));
            }
        }

        public TreeViewNode(TModule module)
        {
            Module = module ?? throw new ArgumentNullException(nameof(module));
        }
    }

    public class NATreeViewNode : TreeViewNode<SolmetorNA, NAValidationCodes>
    {
        public override string Name => Module.BaseName;

        public IOTreeViewNodes IOList { get; }

        public override bool HasValidationError => ValidationError != NAValidationCodes.None;

        public NATreeViewNode(SolmetorNA na) : base(na)
        {
            IOList = new IOTreeViewNodes(this);
            foreach (var io in Module.IOExpansionSlot)
            {
                // Modules already in the adapter's slots are marked existing, so their names carry
                // no asterisk.
                IOList.Add(new IOTreeViewNode(io, true));
            }
        }
    }

    public class IOTreeViewNodes : HierarchicalObservableCollection<NATreeViewNode, IOTreeViewNode>
    {
        public IOTreeViewNodes(NATreeViewNode owner) : base(owner)
        {
        }

        /// <summary>
        /// Returns true only for an item that is not yet under an adapter node.
        /// </summary>
        protected override bool CheckParent(IOTreeViewNode item) => item.Parent == null;

        protected override void SetParent(IOTreeViewNode item)
        {
            item.Parent = Owner;
        }

        protected override void ResetParent(IOTreeViewNode item)
        {
            item.Parent = null;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var conf = NAConfigurator.Configuration(Owner.Module, this.Select(x => x.Module).ToList());
            Owner.ValidationError = conf.ValidationError;
            for (var i = 0; i < Count; i++)
            {
                var node = this[i];
                node.RaisePropertyChanged(nameof(IOTreeViewNode.Name));
                // Assumes the configuration result has one entry per module, in the same order as
                // this collection.
                node.ValidationError = conf.IOConfigurators[i].ValidationError;
            }
            base.OnCollectionChanged(e);
        }
    }

    public class IOTreeViewNode : TreeViewNode<SolmetorIO, IOValidationCodes>
    {
        public bool IsExisting { get; }

        public NATreeViewNode Parent { get; internal set; }

        public int Slot
        {
            get
            {
                if (Parent != null && !Module.NonIDType)
                {
                    // Slots count only modules with an ID type and start at 1. For modules [ID,
                    // NonID, ID], the last one is at index 2 with one NonID before it, so its slot
                    // is 2 - 1 + 1 = 2.
                    var index = Parent.IOList.IndexOf(this);
                    return index - Parent.IOList.Take(index).Count(x => x.Module.NonIDType) + 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        public string SlotString => Slot == -1 ? " - " : $"{Slot:D2}";

        /// <summary>
        /// A newly added module X in slot 3 is shown as "03: *X", and a NonID module as " - : X".
        /// </summary>
        public override string Name => $"{SlotString}: {(IsExisting ? null : "*")}{Module.BaseName}";

        public override bool HasValidationError => ValidationError != IOValidationCodes.None;

        public IOTreeViewNode(SolmetorIO io, bool isExisting = false) : base(io)
        {
            IsExisting = isExisting;
        }
    }
}
