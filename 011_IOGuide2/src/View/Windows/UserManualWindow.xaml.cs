/*
 * Opens the user manual file from the program's base directory in the Host control, jumping to the
 * view model's bookmark. The navigation is repeated whenever Bookmark changes.
 */
using System.Windows;
using IOGuide2.Core.Utilities;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// The user manual of the current language (beside the program) at the view model's bookmark, a named destination.
    /// </summary>
    public partial class UserManualWindow : Window
    {
        public UserManualWindow(UserManualViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(UserManualViewModel.Bookmark))
                {
                    Navigate(viewModel.Bookmark);
                }
            };
            Navigate(viewModel.Bookmark);
        }

        private void Navigate(string bookmark)
        {
            // UriBuilder turns the combined file path into a URI that a fragment can be added to.
            var uri = new UriBuilder(new Uri(Path.Combine(PathUtility.BaseDirectory, UserManualViewModel.UserManualFile)));
            // A null or empty bookmark opens the file at its start, with no fragment.
            if (!string.IsNullOrEmpty(bookmark))
            {
                // Example: bookmark "setup" gives the file URI followed by "#nameddest=setup";
                // UriBuilder adds the '#'.
                uri.Fragment = "nameddest=" + bookmark;
            }
            Host.Navigate(uri.Uri);
        }
    }
}
