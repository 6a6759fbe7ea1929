/*
 * Code-behind that only loads the offline homepage's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class HomepageOfflineView : UserControl
    {
        public HomepageOfflineView()
        {
            InitializeComponent();
        }
    }
}
