/*
 * Code-behind that only loads the scope setting view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class ScopeSettingView : UserControl
    {
        public ScopeSettingView()
        {
            InitializeComponent();
        }
    }
}
