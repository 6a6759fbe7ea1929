/*
 * Code-behind of a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace IOGuide2.View.Views
{
    public partial class InquiryView : UserControl
    {
        public InquiryView()
        {
            InitializeComponent();
        }
    }
}
