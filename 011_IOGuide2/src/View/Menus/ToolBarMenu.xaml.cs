/*
 * Toolbar menu control; all of its content is loaded from XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Menus
{
    public partial class ToolBarMenu : UserControl
    {
        public ToolBarMenu()
        {
            InitializeComponent();
        }
    }
}
