/*
 * Code-behind of the process image tree grid. Exceptions from writing the Project value column
 * back to its source go to the log service. Selection changes and display-mode target updates go
 * to the ProcessImageViewModel.
 */
using System.Windows.Controls;
using System.Windows.Data;
using IOGuide2.Core.Models;
using IOGuide2.Services;
using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.View.Views
{
    public partial class ProcessImageView : UserControl
    {
        public ProcessImageView()
        {
            // The column's binding exists only after InitializeComponent, so the filter is set
            // after it.
            InitializeComponent();
            ((Binding)ProjectValueColumn.ValueBinding).UpdateSourceExceptionFilter = (sender, exception) => SingletonBase<LogService>.This.UpdateSourceExceptionHandler(sender, exception, true);
        }

        private void OnTreeGridSelectionChanged(object sender, SelectionChangedEventArgs e) => ((ProcessImageViewModel)DataContext).OnTreeGridSelectionChanged(sender, e);

        /// <summary>
        /// DataTransferEventArgs means this runs when a binding transfers a value to its target.
        /// </summary>
        private void OnDisplayModeUpdated(object sender, DataTransferEventArgs e) => ((ProcessImageViewModel)DataContext).OnDisplayModeUpdated(sender, e);
    }
}
