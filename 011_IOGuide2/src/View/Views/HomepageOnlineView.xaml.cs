/*
 * Code-behind of the online homepage; key presses in its text box go to the
 * HomepageOnlineViewModel bound as DataContext.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class HomepageOnlineView : UserControl
    {
        public HomepageOnlineView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if another view model type is bound.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e) => ((HomepageOnlineViewModel)DataContext).OnTextBoxKeyDown(sender, e);
    }
}
