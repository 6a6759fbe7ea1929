/*
 * Status bar menu control whose content comes solely from its XAML markup.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Menus
{
    public partial class StatusBarMenu : UserControl
    {
        public StatusBarMenu()
        {
            InitializeComponent();
        }
    }
}
