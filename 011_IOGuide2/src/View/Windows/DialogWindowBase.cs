/*
 * Base of the dialog and splash windows: hands the window's closing and closed events to its view
 * model (the DataContext). Closed makes the view model have the dialog service forget the window and
 * close it again, which is skipped once the window is closed.
 */
using System.Windows;

using IOGuide2.Core.Services;

namespace IOGuide2.View.Windows
{
    public class DialogWindowBase : Window, IDialog
    {
        private bool _isClosed;

        public DialogWindowBase()
        {
            this.Closing += (s, e) => this.Context?.OnWindowClosing(s, e);
            this.Closed += (s, e) =>
            {
                _isClosed = true;
                this.Context?.OnWindowClosed(s, e);
            };
        }

        protected IDialogContext? Context => this.DataContext as IDialogContext;

        void IDialog.Close()
        {
            if (!_isClosed)
            {
                this.Close();
            }
        }
    }
}
