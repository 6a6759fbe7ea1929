using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using IOGuide2.Core.Services;

namespace IOGuide2.View.Windows
{
    public partial class SplashWindow : Window, IDialog
    {
        public SplashWindow()
        {
            this.InitializeComponent();
            this.Owner = Application.Current?.Windows?
                .OfType<Window>()?.SingleOrDefault(x => x.IsActive);
        }

        private IDialogContext? Context => this.DataContext as IDialogContext;

        private void OnLoaded(object sender, RoutedEventArgs e) => ((dynamic)this.DataContext).OnWindowLoaded();

        private void OnClosing(object sender, CancelEventArgs e) => this.Context?.OnWindowClosing(sender, e);

        private void OnClosed(object sender, EventArgs e) => this.Context?.OnWindowClosed(sender, e);
    }
}
