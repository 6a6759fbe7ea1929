/*
 * Stand-in for the docking manager of the AvalonDock library, which is not served. It does not dock, float or drag:
 * it shows its layout as fixed rows or columns (a LayoutPanel's orientation) of tab controls, one per pane, with a
 * splitter between neighbours. Objects of AnchorablesSource become contents, placed by the LayoutUpdateStrategy or
 * else in the first anchorable pane. Each content gets a LayoutItem whose DataContext is
 * the item itself and whose Model is the object, styled by LayoutItemContainerStyleSelector; the tab shows the
 * object through LayoutItemTemplateSelector. ActiveContent follows the selected tab.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using AvalonDock.Controls;
using AvalonDock.Layout;

namespace AvalonDock
{
    [ContentProperty(nameof(Layout))]
    public class DockingManager : Control
    {
        public static readonly DependencyProperty LayoutProperty = Register(nameof(Layout), typeof(LayoutRoot));
        public static readonly DependencyProperty AnchorablesSourceProperty = Register(nameof(AnchorablesSource), typeof(IEnumerable));
        public static readonly DependencyProperty LayoutUpdateStrategyProperty = Register(nameof(LayoutUpdateStrategy), typeof(ILayoutUpdateStrategy));
        public static readonly DependencyProperty LayoutItemTemplateSelectorProperty = Register(nameof(LayoutItemTemplateSelector), typeof(DataTemplateSelector));
        public static readonly DependencyProperty LayoutItemContainerStyleSelectorProperty = Register(nameof(LayoutItemContainerStyleSelector), typeof(StyleSelector));
        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(nameof(ActiveContent), typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DockingManager)d).OnActiveContentChanged()));

        private readonly ContentControl _host = new ContentControl();

        public LayoutRoot Layout { get => (LayoutRoot)GetValue(LayoutProperty); set => SetValue(LayoutProperty, value); }
        public IEnumerable AnchorablesSource { get => (IEnumerable)GetValue(AnchorablesSourceProperty); set => SetValue(AnchorablesSourceProperty, value); }
        public ILayoutUpdateStrategy LayoutUpdateStrategy { get => (ILayoutUpdateStrategy)GetValue(LayoutUpdateStrategyProperty); set => SetValue(LayoutUpdateStrategyProperty, value); }
        public DataTemplateSelector LayoutItemTemplateSelector { get => (DataTemplateSelector)GetValue(LayoutItemTemplateSelectorProperty); set => SetValue(LayoutItemTemplateSelectorProperty, value); }
        public StyleSelector LayoutItemContainerStyleSelector { get => (StyleSelector)GetValue(LayoutItemContainerStyleSelectorProperty); set => SetValue(LayoutItemContainerStyleSelectorProperty, value); }
        public object ActiveContent { get => GetValue(ActiveContentProperty); set => SetValue(ActiveContentProperty, value); }

        public DockingManager()
        {
            AddVisualChild(_host);
            Loaded += (s, e) => Rebuild();
        }

        private static DependencyProperty Register(string name, System.Type type)
            => DependencyProperty.Register(name, type, typeof(DockingManager), new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnSourcesChanged()));

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _host;

        protected override Size MeasureOverride(Size constraint)
        {
            _host.Measure(constraint);
            return _host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void OnSourcesChanged()
        {
            if (Layout == null)
            {
                return;
            }
            // AnchorablesSource is read again only when one of these properties is set, so items
            // later added to or removed from the collection itself are neither shown nor taken
            // away. AvalonDock, unlike this, watches the collection's change notices and adds or
            // removes anchorables to match.
            foreach (var item in AnchorablesSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                Insert(item);
            }
            Rebuild();
        }

        private void Insert(object item)
        {
            if (Layout.Descendents().OfType<LayoutContent>().Any(x => x.Content == item))
            {
                return;
            }
            var anchorable = new LayoutAnchorable { Content = item };
            if (LayoutUpdateStrategy?.BeforeInsertAnchorable(Layout, anchorable, null) != true)
            {
                FirstPane<LayoutAnchorablePane>().Children.Add(anchorable);
            }
            LayoutUpdateStrategy?.AfterInsertAnchorable(Layout, anchorable);
        }

        private T FirstPane<T>() where T : LayoutElement, new()
        {
            if (Layout.Descendents().OfType<T>().FirstOrDefault() is T pane)
            {
                return pane;
            }
            Layout.RootPanel ??= new LayoutPanel();
            pane = new T();
            Layout.RootPanel.Children.Add(pane);
            return pane;
        }

        /// <summary>
        /// Builds the visual tree of the layout anew.
        /// </summary>
        internal void Rebuild()
        {
            _host.Content = Layout?.RootPanel is LayoutPanel panel ? Render(panel) : null;
        }

        private UIElement Render(ILayoutElement element)
        {
            if (element is LayoutPanel panel)
            {
                var grid = new Grid();
                var horizontal = panel.Orientation == Orientation.Horizontal;
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    var child = Render(panel.Children[i]);
                    if (i > 0)
                    {
                        var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext };
                        if (horizontal) { splitter.Width = 4; splitter.HorizontalAlignment = HorizontalAlignment.Stretch; }
                        else { splitter.Height = 4; splitter.VerticalAlignment = VerticalAlignment.Stretch; }
                        Place(grid, splitter, horizontal, GridLength.Auto);
                    }
                    Place(grid, child, horizontal, new GridLength(1, GridUnitType.Star));
                }
                return grid;
            }

            var tabs = new TabControl();
            foreach (var content in ((ILayoutContainer)element).Children.OfType<LayoutContent>())
            {
                tabs.Items.Add(CreateTab(content));
            }
            tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == tabs && tabs.SelectedItem is TabItem tab && tab.Tag is LayoutItem item)
                {
                    item.IsSelected = true;
                    ActiveContent = item.Model;
                }
            };
            return tabs;
        }

        private static void Place(Grid grid, UIElement child, bool horizontal, GridLength length)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
                Grid.SetColumn(child, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
                Grid.SetRow(child, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(child);
        }

        private TabItem CreateTab(LayoutContent content)
        {
            var item = content is LayoutDocument ? (LayoutItem)new LayoutDocumentItem(content) : new LayoutAnchorableItem(content);
            item.Style = LayoutItemContainerStyleSelector?.SelectStyle(content.Content, item);
            item.ApplyLayout();
            var tab = new TabItem
            {
                Tag = item,
                Content = content.Content,
                ContentTemplateSelector = LayoutItemTemplateSelector,
            };
            tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(LayoutItem.Title)) { Source = item });
            tab.SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = item });
            tab.SetBinding(TabItem.IsSelectedProperty, new Binding(nameof(LayoutItem.IsSelected)) { Source = item, Mode = BindingMode.TwoWay });
            return tab;
        }

        private void OnActiveContentChanged()
        {
            if (Layout?.Descendents().OfType<LayoutContent>().FirstOrDefault(x => x.Content == ActiveContent) is LayoutContent content)
            {
                // Only this content's flag is set. Contents activated earlier keep IsActive true,
                // and no tab is brought to the front. In AvalonDock, by contrast, one content is
                // active at a time and activating it selects it in its pane.
                content.IsActive = true;
            }
        }
    }
}
