/*
 * The splash shown while a request runs: starts the request once loaded and hands close attempts to the view model.
 */
using System.ComponentModel;
using System.Windows;
using ModbusProtocolMessenger.ViewModels;

namespace ModbusProtocolMessenger.Views
{
    public partial class CommSplashView
    {
        public CommSplashView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((CommSplashViewModel)DataContext).OnWindowLoaded();

        private void OnClosing(object sender, CancelEventArgs e) => ((CommSplashViewModel)DataContext).OnWindowClosing(sender, e);
    }
}
