/*
 * Stand-in for the snackbar presenter of the WPF-UI library, which is not served. Show puts a box
 * with the title and the message at the bottom of the presenter, coloured by the appearance, and
 * takes it away when the timeout has passed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Wpf.Ui.Controls
{
    public enum ControlAppearance
    {
        Info,
        Danger
    }

    public class SnackbarPresenter : ContentPresenter
    {
        public void Show(string title, string message, ControlAppearance appearance, TimeSpan timeout)
        {
            Dispatcher.Invoke(() =>
            {
                var snackbar = new Border
                {
                    Background = appearance == ControlAppearance.Danger ? Brushes.Firebrick : Brushes.SteelBlue,
                    Padding = new Thickness(12),
                    Margin = new Thickness(12),
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Child = new TextBlock
                    {
                        Foreground = Brushes.White,
                        TextWrapping = TextWrapping.Wrap,
                        Text = title + Environment.NewLine + message
                    }
                };
                Content = snackbar;

                var timer = new DispatcherTimer { Interval = timeout };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    if (Content == snackbar)
                        Content = null;
                };
                timer.Start();
            });
        }
    }
}
