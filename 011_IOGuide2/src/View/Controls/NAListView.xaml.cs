using System.Windows.Controls;
using System.Windows.Input;
using IOGuide2.Core.Models;

namespace IOGuide2.View.Controls
{
    /// <summary>
    /// A network adapter (its DataContext) drawn as its picture followed by the pictures of its I/O modules.
    /// </summary>
    public partial class NAListView : ListView
    {
        public NAListView()
        {
            InitializeComponent();
        }

        private void OnNAImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is ISolmetorModel na)
            {
                na.IsSelected = true;
            }
        }
    }
}
