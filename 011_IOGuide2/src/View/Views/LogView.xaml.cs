/*
 * User control whose whole content and layout come from its XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class LogView : UserControl
    {
        public LogView()
        {
            InitializeComponent();
        }
    }
}
