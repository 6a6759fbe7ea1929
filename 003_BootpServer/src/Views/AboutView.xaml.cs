/*
 * Code-behind for the About window; it only loads its XAML.
 */
using System.Windows;

namespace BootpServer.Views
{
    public partial class AboutView
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
