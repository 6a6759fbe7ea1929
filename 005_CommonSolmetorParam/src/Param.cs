/*
 * Base of every parameter node. The nodes form a named tree: children live in a ParamCollection
 * that sets each child's Parent to this node, and Path is built from the names up to the root.
 * Each property setter stores its value and raises PropertyChanged for its own name. Localize
 * rewrites Name and Description from LocalizeTable and recurses through the children. Execute
 * hands DependencyParams to the CommandExecuted handlers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.SolmetorParam.Collections;
using Common.SolmetorParam.DependencyResolvers;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.StructEntryInfos;
using Common.SolmetorParam.Validators;

namespace Common.SolmetorParam
{
    public abstract class Param : IParamInternal
    {
        /// <summary>
        /// Created in the constructor with this node as owner, so adding to Children sets the
        /// child's Parent.
        /// </summary>
        protected ParamCollection _children;
        private string _name;
        private string _description;
        private object _tag;
        private Representation _representation;
        private StructEntryInfo _structEntryInfo;
        private IValidator _validator;
        private bool _isVisible = true;
        private bool _isEditable;
        private IParam _parent;

        public event PropertyChangedEventHandler PropertyChanged;
        public event CommandExecutedEvent CommandExecuted;

        protected Param(string name)
        {
            _name = name;
            _children = new ParamCollection(this);
        }

        public IParam Parent => _parent;

        /// <summary>
        /// Reachable only through IParamInternal, which the collection uses; the explicit name
        /// makes the notification say Parent.
        /// </summary>
        IParam IParamInternal.Parent
        {
            get => _parent;
            set => Set(ref _parent, value, nameof(Parent));
        }

        public DependencyResolverList DependencyResolvers { get; } = new DependencyResolverList();
        public List<IParam> DependencyParams { get; } = new List<IParam>();
        public LocalizeTable LocalizeTable { get; } = new LocalizeTable();
        public IList<IParam> Children => _children;

        public string Name
        {
            get => _name;
            set
            {
                Set(ref _name, value);
                // DisplayName is derived from Name, so both are announced.
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public virtual string DisplayName => Name;

        public string Description { get => _description; set => Set(ref _description, value); }
        public object Tag { get => _tag; set => Set(ref _tag, value); }
        public virtual int Length => 0;
        public Representation Representation { get => _representation; set => Set(ref _representation, value); }

        public StructEntryInfo StructEntryInfo
        {
            get => _structEntryInfo;
            set
            {
                Set(ref _structEntryInfo, value);
                RaisePropertyChanged(nameof(IsStructEntry));
            }
        }

        public bool IsStructEntry => StructEntryInfo != null;
        public IValidator Validator { get => _validator; set => Set(ref _validator, value); }
        public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }
        public bool IsEditable { get => _isEditable; set => Set(ref _isEditable, value); }
        /// <summary>
        /// Example: a node Speed under a root Drive gives "Drive/Speed". Names that contain '/' are
        /// not escaped.
        /// </summary>
        public string Path => Parent == null ? Name : $"{Parent.Path}/{Name}";

        public IParam Find(string path)
        {
            // Searches depth-first and stops at the first match. It compares full paths, so the
            // argument must start at the tree's root even when the search starts at a child.
            return Path == path ? this : Children.Select(x => x.Find(path)).FirstOrDefault(x => x != null);
        }

        public void Execute()
        {
            // Handlers get the live DependencyParams list, not a copy.
            CommandExecuted?.Invoke(this, DependencyParams);
        }

        public virtual void Localize(ILocalizeConverter converter)
        {
            // A null converter, or a lookup that gives no string, leaves the text as it is; the
            // Validator and children are still visited.
            if (converter?.Localize(LocalizeTable, nameof(Name)) is string name) Name = name;
            if (converter?.Localize(LocalizeTable, nameof(Description)) is string description) Description = description;
            Validator?.Localize(converter);
            foreach (var child in Children)
            {
                child.Localize(converter);
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Assigns and notifies every time, with no equality check, so setting the same value
            // again still raises PropertyChanged.
            field = value;
            RaisePropertyChanged(propertyName);
        }
    }
}
