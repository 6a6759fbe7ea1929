/*
 * Shows an info or an error message in the snackbar for the default time.
 */
using System;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace ModbusProtocolMessenger.Extensions
{
    internal static class SnackbarServiceExtensions
    {
        public static readonly TimeSpan DefaultTimeOut = TimeSpan.FromSeconds(5);

        public static void ShowInfo(this ISnackbarService snackbarService, string title, string message) =>
            snackbarService.Show(title, message, ControlAppearance.Info, DefaultTimeOut);

        public static void ShowError(this ISnackbarService snackbarService, string title, string message) =>
            snackbarService.Show(title, message, ControlAppearance.Danger, DefaultTimeOut);
    }
}
