/*
 * Reports messages to the user and logs them: warnings and errors go to the log first, then to a
 * modal box shown through the WPF dispatcher. Because Dispatcher.Invoke is synchronous, callers on
 * background threads block until the user clicks OK. It also flattens an exception's message chain
 * and adds a Send extension for posting messages on the MVVM Light default messenger.
 */
using System;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.AutoUpdater.Common.Extensions;
using log4net;

namespace AutoUpdater.Client.Utilities
{
    public static class MessageBoxUtility
    {
        /// <summary>
        /// A null exception yields an empty string; inner text is appended on a new line only when
        /// non-empty.
        /// </summary>
        public static string GetMessageWithInnerException(Exception exception)
        {

            var msg = new StringBuilder(exception?.Message);
            var innerMessage = exception?.InnerException?.GetInnerMessage(ex => ex.Message);
            if (!string.IsNullOrEmpty(innerMessage))
            {
                msg.AppendLine();
                msg.Append(innerMessage);
            }

            return msg.ToString();
        }

        public static void ShowWarning(ILog logger, string message)
        {
            logger?.Warn(message);
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, message, App.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            });
        }
        public static void ShowError(ILog logger, string message, Exception ex)
        {
            logger?.Error(message, ex);
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, message, App.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }

        public static void Send<T>(this T message) where T : MessageBase
        {
            Messenger.Default.Send(message);
        }
    }
}
