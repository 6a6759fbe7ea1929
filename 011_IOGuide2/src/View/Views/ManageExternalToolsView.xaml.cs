/*
 * User control without logic; InitializeComponent builds all its content from XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class ManageExternalToolsView : UserControl
    {
        public ManageExternalToolsView()
        {
            InitializeComponent();
        }
    }
}
