/*
 * Stand-in for the layout model of the AvalonDock docking library, which is not served: a root holding one panel of
 * panels and panes, anchorable panes and document panes holding contents, and the strategy a program hands in to
 * place new contents. Elements know their parent, so a program can walk the tree up (FindParent) and down
 * (Descendents).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
    }

    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);

        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);

        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);

        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }

    public abstract class LayoutElement : ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }
    }

    /// <summary>
    /// A container whose children take it as their parent when added and lose it when removed.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : class, ILayoutElement
    {
        public ObservableCollection<T> Children { get; } = new ObservableCollection<T>();

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children;

        public string Name { get; set; }

        protected LayoutGroup()
        {
            Children.CollectionChanged += OnChildrenChanged;
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (LayoutElement child in e.OldItems ?? new T[0])
            {
                child.Parent = null;
            }
            foreach (LayoutElement child in e.NewItems ?? new T[0])
            {
                if (child.Parent is ILayoutContainer old && old != this)
                {
                    RemoveFrom(old, child);
                }
                child.Parent = this;
            }
        }

        private static void RemoveFrom(ILayoutContainer container, LayoutElement child)
        {
            switch (container)
            {
                case LayoutPanel panel: panel.Children.Remove(child); break;
                case LayoutAnchorablePane pane: pane.Children.Remove((LayoutAnchorable)child); break;
                case LayoutDocumentPane pane: pane.Children.Remove((LayoutContent)child); break;
            }
        }
    }

    [ContentProperty(nameof(RootPanel))]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel _rootPanel;

        public LayoutPanel RootPanel
        {
            get => _rootPanel;
            set
            {
                _rootPanel = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        /// <summary>
        /// Yields only the root panel. In AvalonDock the root also holds the side anchor groups,
        /// floating windows and hidden anchorables, so Descendents reaches more contents there than
        /// here.
        /// </summary>
        public IEnumerable<ILayoutElement> Children
        {
            get
            {
                if (RootPanel != null)
                {
                    yield return RootPanel;
                }
            }
        }
    }

    public class LayoutPanel : LayoutGroup<ILayoutElement>
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
    }

    public class LayoutDocumentPane : LayoutGroup<LayoutContent>
    {
    }

    public abstract class LayoutFloatingWindow : LayoutElement, ILayoutContainer
    {
        public abstract IEnumerable<ILayoutElement> Children { get; }
    }

    /// <summary>
    /// A pane's content: the program's object (usually a view model) and what the layout keeps of it.
    /// </summary>
    public abstract class LayoutContent : LayoutElement
    {
        public object Content { get; set; }

        public string Title { get; set; }

        public string ContentId { get; set; }

        /// <summary>
        /// IsSelected and IsActive are plain flags here and raise no change notice. In AvalonDock,
        /// setting them updates the pane's selected content and the root's active content.
        /// </summary>
        public bool IsSelected { get; set; }

        public bool IsActive { get; set; }

        public bool IsVisible { get; set; } = true;
    }

    public class LayoutAnchorable : LayoutContent
    {
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public static class LayoutExtensions
    {
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            if (element is ILayoutContainer container)
            {
                foreach (var child in container.Children)
                {
                    yield return child;
                    foreach (var descendent in child.Descendents())
                    {
                        yield return descendent;
                    }
                }
            }
        }

        public static T FindParent<T>(this ILayoutElement element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return default;
        }
    }
}
