/*
 * Code-behind of the parameter tree grid. Exceptions thrown while the Project value column writes
 * back to its source go to the log service. Cell edit endings go to the ParameterViewModel.
 */
using System.Windows.Controls;
using System.Windows.Data;
using IOGuide2.Core.Models;
using IOGuide2.Services;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class ParameterView : UserControl
    {
        public ParameterView()
        {
            // ProjectValueColumn and its binding exist only after InitializeComponent, so the
            // exception filter is attached after it.
            InitializeComponent();
            ((Binding)ProjectValueColumn.ValueBinding).UpdateSourceExceptionFilter = (sender, exception) => SingletonBase<LogService>.This.UpdateSourceExceptionHandler(sender, exception, true);
        }

        private void OnTreeGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e) => ((ParameterViewModel)DataContext).OnTreeGridCellEditEnding(sender, e);
    }
}
