/*
 * Shows the view model's Uri in the Host control. It navigates once when the window is built, then
 * again whenever Uri changes to a non-null value. A change to null leaves the current page shown.
 */
using System.Windows;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// A specification sheet at the page its view model's address names.
    /// </summary>
    public partial class SpecificationWindow : Window
    {
        public SpecificationWindow(SpecificationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(SpecificationViewModel.Uri) && viewModel.Uri is not null)
                {
                    Host.Navigate(viewModel.Uri);
                }
            };
            // This covers a Uri set before the window existed, which raised no change event it
            // could see.
            if (viewModel.Uri is not null)
            {
                Host.Navigate(viewModel.Uri);
            }
        }
    }
}
