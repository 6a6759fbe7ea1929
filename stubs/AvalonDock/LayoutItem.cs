/*
 * Stand-in for AvalonDock's layout items: the element that stands for one content in the view, which a program
 * styles to bind Title, ContentId, IsSelected, IsActive and Visibility to its object (Model). Its
 * DataContext is the item itself. What it is given is written through to the layout content, which the layout
 * serializer keeps; ApplyLayout hands the content's kept selection and visibility back.
 */
using System.Windows;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public abstract class LayoutItem : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty = Register(nameof(Title), typeof(string), (c, v) => c.Title = (string)v);
        public static readonly DependencyProperty ContentIdProperty = Register(nameof(ContentId), typeof(string), (c, v) => c.ContentId = (string)v);
        public static readonly DependencyProperty IsSelectedProperty = Register(nameof(IsSelected), typeof(bool), (c, v) => c.IsSelected = (bool)v);
        public static readonly DependencyProperty IsActiveProperty = Register(nameof(IsActive), typeof(bool), (c, v) => c.IsActive = (bool)v);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string ContentId { get => (string)GetValue(ContentIdProperty); set => SetValue(ContentIdProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

        public LayoutContent LayoutElement { get; }

        public object Model => LayoutElement.Content;

        protected LayoutItem(LayoutContent content)
        {
            LayoutElement = content;
            DataContext = this;
        }

        internal void ApplyLayout()
        {
            if (!LayoutElement.IsVisible)
            {
                SetCurrentValue(VisibilityProperty, Visibility.Hidden);
            }
            if (LayoutElement.IsSelected)
            {
                SetCurrentValue(IsSelectedProperty, true);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
            {
                LayoutElement.IsVisible = (Visibility)e.NewValue == Visibility.Visible;
            }
        }

        private static DependencyProperty Register(string name, System.Type type, System.Action<LayoutContent, object> write)
            => DependencyProperty.Register(name, type, typeof(LayoutItem), new FrameworkPropertyMetadata(type.IsValueType ? System.Activator.CreateInstance(type) : null,
                (d, e) => write(((LayoutItem)d).LayoutElement, e.NewValue)));
    }

    public class LayoutAnchorableItem : LayoutItem
    {
        public LayoutAnchorableItem(LayoutContent content) : base(content) { }
    }

    public class LayoutDocumentItem : LayoutItem
    {
        public LayoutDocumentItem(LayoutContent content) : base(content) { }
    }
}
