/*
 * Hosts web content and exposes whether the WebView2 runtime is present through
 * IsRuntimeInstalled. Hyperlink clicks are opened outside the app.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace IOGuide2.View.Controls
{
    public partial class WebView2Host : UserControl
    {
        public static readonly DependencyProperty IsRuntimeInstalledProperty
            = DependencyProperty.Register(nameof(IsRuntimeInstalled), typeof(bool), typeof(WebView2Host),
                new FrameworkPropertyMetadata(false));

        public bool IsRuntimeInstalled
        {
            get => (bool)GetValue(IsRuntimeInstalledProperty);
            set => SetValue(IsRuntimeInstalledProperty, value);
        }

        public WebView2Host()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The runtime check runs again every time the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            IsRuntimeInstalled = CheckWebView2Runtime();
        }

        /// <summary>
        /// Any exception from the version query, such as no runtime being found, counts as false.
        /// The returned version string itself is discarded.
        /// </summary>
        public bool CheckWebView2Runtime()
        {
            try
            {
                Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString(null, null);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows an address in the hosted WebView2. A running one is told to navigate, as a source that differs only by
        /// its fragment counts as unchanged.
        /// </summary>
        public void Navigate(System.Uri uri)
        {
            var webView = (Microsoft.Web.WebView2.Wpf.WebView2)Content;
            if (webView.CoreWebView2 is null)
            {
                webView.Source = uri;
            }
            else
            {
                webView.CoreWebView2.Navigate(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Starts the link's URI through Process.Start and silently ignores any failure.
        /// </summary>
        private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try { Process.Start(e.Uri.ToString()); }
            catch { }
        }
    }
}
