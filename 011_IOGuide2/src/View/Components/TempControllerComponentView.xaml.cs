/*
 * A view for a temperature controller component. UpdateSourceExceptionHandler has the shape of a
 * binding's update-source exception filter and hands each exception to the shared LogService
 * handler, passing true.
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
        }

        public object UpdateSourceExceptionHandler(object sender, Exception exception) => SingletonBase<Services.LogService>.This.UpdateSourceExceptionHandler(sender, exception, true);

    }
}
