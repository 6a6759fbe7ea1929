/*
 * Code-behind that only loads the online comparison view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class OnlineComparisonView : UserControl
    {
        public OnlineComparisonView()
        {
            InitializeComponent();
        }
    }
}
