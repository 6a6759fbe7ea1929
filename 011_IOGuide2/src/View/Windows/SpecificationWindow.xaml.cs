using System.ComponentModel;
using System.Windows;
using Microsoft.Web.WebView2.Wpf;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// A specification sheet at the page its view model's address names.
    /// </summary>
    public partial class SpecificationWindow : Window
    {
        private readonly SpecificationViewModel _viewModel;

        public SpecificationWindow(SpecificationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            Navigate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SpecificationViewModel.Uri))
            {
                Navigate();
            }
        }

        /// <summary>
        /// A running viewer navigates itself: a source that differs only by its fragment counts as unchanged.
        /// </summary>
        private void Navigate()
        {
            if (_viewModel.Uri is null)
            {
                return;
            }

            var webView = (WebView2)Host.Content;
            if (webView.CoreWebView2 is null)
            {
                webView.Source = _viewModel.Uri;
            }
            else
            {
                webView.CoreWebView2.Navigate(_viewModel.Uri.AbsoluteUri);
            }
        }
    }
}
