/*
 * Code-behind that only loads the serial setting view's XAML.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class SerialSettingView : UserControl
    {
        public SerialSettingView()
        {
            InitializeComponent();
        }
    }
}
