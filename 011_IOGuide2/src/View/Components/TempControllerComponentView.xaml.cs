/*
 * A view for a temperature controller component. UpdateSourceExceptionHandler has the shape of a
 * binding's update-source exception filter (the one of the project value column) and hands each
 * exception to the shared LogService handler, passing true.
 */
using IOGuide2.Core.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Components
{
    /// <summary>
    /// Interaction logic for TempControllerComponentView.xaml
    /// </summary>
    public partial class TempControllerComponentView : UserControl
    {
        public TempControllerComponentView()
        {
            InitializeComponent();
            ((System.Windows.Data.Binding)ProjectValueColumn.ValueBinding).UpdateSourceExceptionFilter = UpdateSourceExceptionHandler;
        }

        public object UpdateSourceExceptionHandler(object sender, Exception exception) => SingletonBase<Services.LogService>.This.UpdateSourceExceptionHandler(sender, exception, true);

    }
}
