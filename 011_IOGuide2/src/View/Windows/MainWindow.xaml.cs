using System;
using System.ComponentModel;
using System.Windows;
using AvalonDock.Layout.Serialization;
using IOGuide2.Core.Commands;
using IOGuide2.Managers;
using IOGuide2.ViewModel.WindowViewModels;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// The main window: menus, tool bar, status bar and the docking area of the panes. Keeps the default layout for
    /// "Reset layout", restores the saved layout when loaded and saves it when closed.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly XmlLayoutSerializer _layoutSerializer;
        private byte[] _defaultLayout;

        public MainWindow()
        {
            InitializeComponent();

            _layoutSerializer = new XmlLayoutSerializer(DockingManager);
            MainMenu.ResetLayoutCommand = new RelayCommand(_ => ViewManager.This.ResetLayout(_layoutSerializer, _defaultLayout));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _defaultLayout = ViewManager.This.GetDefaultLayout(_layoutSerializer);
            ViewManager.This.LoadLayout(_layoutSerializer);
        }

        private void OnClosing(object sender, CancelEventArgs e)
            => ((MainViewModel)DataContext).OnWindowClosing(sender, e);

        private void OnClosed(object sender, EventArgs e)
            => ViewManager.This.SaveLayout(_layoutSerializer);
    }
}
