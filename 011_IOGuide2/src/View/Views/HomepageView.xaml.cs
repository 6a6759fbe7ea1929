/*
 * Code-behind that only loads the homepage's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class HomepageView : UserControl
    {
        public HomepageView()
        {
            InitializeComponent();
        }
    }
}
