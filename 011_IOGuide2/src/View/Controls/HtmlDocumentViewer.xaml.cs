/*
 * A user control that exposes the HTML text as the HtmlDocument dependency property so a view
 * model can bind to it, and shows it in its browser once loaded and on every change.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    /// <summary>
    /// Interaction logic for HtmlDocumentViewer.xaml
    /// </summary>
    public partial class HtmlDocumentViewer : UserControl
    {
        public static readonly DependencyProperty HtmlDocumentProperty = DependencyProperty.Register(
            nameof(HtmlDocument), typeof(string), typeof(HtmlDocumentViewer), new PropertyMetadata(null, (d, e) => ((HtmlDocumentViewer)d).ShowDocument()));

        public string HtmlDocument
        {
            get { return (string)GetValue(HtmlDocumentProperty); }
            set { SetValue(HtmlDocumentProperty, value); }
        }

        public HtmlDocumentViewer()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ShowDocument();

        private void ShowDocument()
        {
            if (IsLoaded)
            {
                Browser.NavigateToString(HtmlDocument ?? "<html></html>");
            }
        }
    }
}
