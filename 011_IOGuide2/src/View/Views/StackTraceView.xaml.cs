/*
 * Code-behind that only loads the stack trace view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class StackTraceView : UserControl
    {
        public StackTraceView()
        {
            InitializeComponent();
        }
    }
}
