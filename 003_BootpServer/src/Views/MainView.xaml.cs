/*
 * Builds the main window, hands its snackbar presenter to the shared snackbar service from the IoC
 * container, starts an endless rotation on a transform resource, and passes its Closed event to the
 * view model.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BootpServer.ViewModels;
using Caliburn.Micro;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace BootpServer.Views
{
    public partial class MainView
    {
        private readonly ISnackbarService _snackbarService;

        public MainView()
        {
            InitializeComponent();
            _snackbarService = IoC.Get<ISnackbarService>();
            _snackbarService.SetSnackbarPresenter(SnackbarPresenter);

            if (Resources["RotateTransform"] is RotateTransform rotateTransform)
            {
                var rotateAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 360,
                    Duration = TimeSpan.FromSeconds(2),
                    RepeatBehavior = RepeatBehavior.Forever
                };
                // Turns the transform from 0 to 360 degrees every 2 seconds, forever; anything
                // using this resource rotates with it.
                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
            }
        }

        private void OnWindowClosed(object sender, EventArgs e) => ((MainViewModel)DataContext).OnWindowClosed(sender, e);
    }
}
