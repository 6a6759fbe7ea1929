/*
 * Shows the value of a command parameter (its DataContext) with a button that executes it.
 */
using System.Windows;
using System.Windows.Controls;

using Common.SolmetorParam;

namespace IOGuide2.View.Controls
{
    public partial class CommandTextBlock : UserControl
    {
        public CommandTextBlock()
        {
            InitializeComponent();
        }

        private void OnButtonClick(object sender, RoutedEventArgs e) => (DataContext as IParam)?.Execute();
    }
}
