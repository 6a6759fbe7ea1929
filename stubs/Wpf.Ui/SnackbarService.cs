/*
 * Stand-in for the snackbar service of the WPF-UI library, which is not served. A program registers
 * one service, a window hands it its SnackbarPresenter, and Show puts a message there.
 */
using System;
using Wpf.Ui.Controls;

namespace Wpf.Ui
{
    public interface ISnackbarService
    {
        void SetSnackbarPresenter(SnackbarPresenter contentPresenter);
        void Show(string title, string message, ControlAppearance appearance, TimeSpan timeout);
    }

    public class SnackbarService : ISnackbarService
    {
        private SnackbarPresenter _presenter;

        public void SetSnackbarPresenter(SnackbarPresenter contentPresenter) => _presenter = contentPresenter;

        public void Show(string title, string message, ControlAppearance appearance, TimeSpan timeout) =>
            _presenter?.Show(title, message, appearance, timeout);
    }
}
