/*
 * Code-behind that only loads the update history view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class UpdateHistoryView : UserControl
    {
        public UpdateHistoryView()
        {
            InitializeComponent();
        }
    }
}
