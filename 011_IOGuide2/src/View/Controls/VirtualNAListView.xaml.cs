/*
 * User control whose content is defined solely by its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public partial class VirtualNAListView : UserControl
    {
        public VirtualNAListView()
        {
            InitializeComponent();
        }
    }
}
