/*
 * User control whose content is defined only in its XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public partial class CommandTextBlock : UserControl
    {
        public CommandTextBlock()
        {
            InitializeComponent();
        }
    }
}
