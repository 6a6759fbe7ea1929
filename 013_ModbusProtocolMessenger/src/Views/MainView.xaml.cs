/*
 * Builds the main window, hands its snackbar presenter to the shared snackbar service and sends on a click.
 */
using System.Windows;
using Caliburn.Micro;
using ModbusProtocolMessenger.ViewModels;
using Wpf.Ui;

namespace ModbusProtocolMessenger.Views
{
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
            IoC.Get<ISnackbarService>().SetSnackbarPresenter(SnackbarPresenter);
        }

        private void OnSend(object sender, RoutedEventArgs e) => ((MainViewModel)DataContext).OnSend();
    }
}
