/*
 * Code-behind of the Add-NA view with only XAML initialization.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class AddNAView : UserControl
    {
        public AddNAView()
        {
            InitializeComponent();
        }
    }
}
