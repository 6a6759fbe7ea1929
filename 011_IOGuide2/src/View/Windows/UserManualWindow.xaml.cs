using System.ComponentModel;
using System.Windows;
using Microsoft.Web.WebView2.Wpf;
using IOGuide2.Core.Utilities;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// The user manual of the current language (beside the program) at the view model's bookmark, a named destination.
    /// </summary>
    public partial class UserManualWindow : Window
    {
        private readonly UserManualViewModel _viewModel;

        public UserManualWindow(UserManualViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            Navigate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserManualViewModel.Bookmark))
            {
                Navigate();
            }
        }

        /// <summary>
        /// A running viewer navigates itself: a source that differs only by its fragment counts as unchanged.
        /// </summary>
        private void Navigate()
        {
            var uri = new UriBuilder(new Uri(Path.Combine(PathUtility.BaseDirectory, UserManualViewModel.UserManualFile)));
            if (!string.IsNullOrEmpty(_viewModel.Bookmark))
            {
                uri.Fragment = "nameddest=" + _viewModel.Bookmark;
            }

            var webView = (WebView2)Host.Content;
            if (webView.CoreWebView2 is null)
            {
                webView.Source = uri.Uri;
            }
            else
            {
                webView.CoreWebView2.Navigate(uri.Uri.AbsoluteUri);
            }
        }
    }
}
