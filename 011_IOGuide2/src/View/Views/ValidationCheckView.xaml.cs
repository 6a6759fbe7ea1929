/*
 * Code-behind that only loads the validation check view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class ValidationCheckView : UserControl
    {
        public ValidationCheckView()
        {
            InitializeComponent();
        }
    }
}
