/*
 * Code-behind of the About view. It forwards the RequestNavigate events of the application
 * version, data version and icons links to the AboutViewModel in DataContext.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if DataContext is not an AboutViewModel.
        /// </summary>
        private void OnAppVersionRequestNavigate(object sender, RequestNavigateEventArgs e) => ((AboutViewModel)DataContext).OnAppVersionRequestNavigate(sender, e);

        private void OnDataVersionRequestNavigate(object sender, RequestNavigateEventArgs e) => ((AboutViewModel)DataContext).OnDataVersionRequestNavigate(sender, e);

        private void OnIconsRequestNavigate(object sender, RequestNavigateEventArgs e) => ((AboutViewModel)DataContext).OnIconsRequestNavigate(sender, e);
    }
}
