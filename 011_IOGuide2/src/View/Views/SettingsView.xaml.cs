/*
 * Code-behind that only loads the settings view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
