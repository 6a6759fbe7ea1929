/*
 * Shows WPF message boxes for exceptions, message codes and plain error text. The two Solmetor
 * exception kinds are turned into their code and parameters. The code overload then asks
 * LogService for the level, caption and formatted text. Other exceptions show their Message under
 * the caption IOGuide2 with an error icon. Every path ends in InternalShowMessageBox, which runs
 * on the application dispatcher when there is one and uses the last visible window as owner.
 */
using System;
using System.Linq;
using System.Windows;
using Common.SolmetorParam.Exceptions;
using IOGuide2.Core.Models;
using IOGuide2.Services;

namespace IOGuide2.Utilities
{
    static class MessageBoxUtility
    {
        internal static MessageBoxResult Show(Exception ex, MessageBoxButton button = MessageBoxButton.OK)
        {
            // Solmetor exceptions are checked first, so their text comes from their message code
            // rather than from ex.Message.
            if (ex is SolmetorException solmetorException)
            {
                return Show(solmetorException, button);
            }

            if (ex is SolmetorParamException solmetorParamException)
            {
                return Show(solmetorParamException, button);
            }

            return InternalShowMessageBox(ex.Message, "IOGuide2", button, MessageBoxImage.Error);
        }

        internal static MessageBoxResult Show(SolmetorException solmetorException, MessageBoxButton button = MessageBoxButton.OK)
        {
            return Show(solmetorException.MessageCode, button, solmetorException.Parameters);
        }

        internal static MessageBoxResult Show(SolmetorParamException solmetorParamException, MessageBoxButton button = MessageBoxButton.OK)
        {
            return Show(solmetorParamException.ErrorCode, button, solmetorParamException.Parameters);
        }

        internal static MessageBoxResult Show(Enum messageCode, MessageBoxButton button = MessageBoxButton.OK, params object?[] parameters)
        {
            MessageBoxImage icon = MessageBoxImage.None;
            // The level only chooses the icon; a level outside these three cases leaves the icon
            // as None.
            MessageLevel level = SingletonBase<LogService>.This.GetLevel(messageCode);
            switch (level)
            {
                case MessageLevel.Info:
                    icon = MessageBoxImage.Asterisk;
                    break;
                case MessageLevel.Warning:
                    icon = MessageBoxImage.Exclamation;
                    break;
                case MessageLevel.Error:
                    icon = MessageBoxImage.Hand;
                    break;
            }

            string source = SingletonBase<LogService>.This.GetSource(messageCode);
            // The parameters go to LogService, which uses them to build the text for this code.
            string message = SingletonBase<LogService>.This.GetMessage(messageCode, parameters);

            return InternalShowMessageBox(message, source, button, icon);
        }

        internal static MessageBoxResult ShowErrorMessageBox(string message)
        {
            return InternalShowMessageBox(message, "IOGuide2", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        static MessageBoxResult InternalShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // With a current Application, the box is shown through Dispatcher.Invoke. A call from
            // a worker thread waits until the user answers and then gets the result.
            var invoker = Application.Current?.Dispatcher;
            if (invoker != null)
            {
                return invoker.Invoke(() =>
                {
                    // The last visible window in Application.Windows is the owner, so the box
                    // stays on top of it; if no window is visible, the box has no owner.
                    var owner = Application.Current?.Windows.OfType<Window>().LastOrDefault(x => x.IsVisible);
                    if (owner != null)
                    {
                        return MessageBox.Show(owner, messageBoxText, caption, button, icon);
                    }
                    return MessageBox.Show(messageBoxText, caption, button, icon);
                });
            }

            {
                // This runs only when there is no current Application, so owner is null here and
                // the box has no owner.
                var owner = Application.Current?.Windows.OfType<Window>().LastOrDefault(x => x.IsVisible);
                if (owner != null)
                {
                    return MessageBox.Show(owner, messageBoxText, caption, button, icon);
                }
                return MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }
    }
}
