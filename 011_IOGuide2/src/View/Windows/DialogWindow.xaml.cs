/*
 * Dialog window that can show the title-bar context-help button and turn a click on it into a
 * HelpButtonClicked event. That event, like key presses, is forwarded to Context. The button and a
 * message hook are added only once the native window exists, and only when a manual bookmark is
 * set. The hook is removed again when the window's HwndSource is disposed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;

namespace IOGuide2.View.Windows
{
    public partial class DialogWindow : DialogWindowBase, IHelpDialog
    {
        public event EventHandler<EventArgs>? HelpButtonClicked;

        public string ManualBookmark { get; }

        public DialogWindow(string manualBookmark)
        {
            this.InitializeComponent();

            this.ManualBookmark = manualBookmark;
            // Context is read each time the event is raised, so a null Context at that moment
            // drops the click.
            this.HelpButtonClicked += (s, e) => this.Context?.OnHelpButtonClicked(s, e);
        }

        private void OnKeyDown(object sender, KeyEventArgs e) => this.Context?.OnWindowKeyDown(sender, e);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // This is done here because the native handle first exists at OnSourceInitialized. An
            // empty or whitespace bookmark leaves the window without a help button.
            if (!string.IsNullOrWhiteSpace(this.ManualBookmark))
            {
                var windowHandle = new WindowInteropHelper(this);
                this.SetHelpDialog(windowHandle.Handle);
            }
        }

        private void SetHelpDialog(nint hWnd)
        {
            Win32Utility.ShowContextHelpButton(hWnd);

            HwndSource? windowSource = HwndSource.FromHwnd(hWnd);
            if (windowSource != null)
            {
                windowSource.AddHook(WndProc);

                windowSource.Disposed += this.OnHwndSourceDisposed;
            }
        }

        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // SC_CONTEXTHELP inside WM_SYSCOMMAND is what the title-bar question-mark button
            // sends. Marking it handled skips the default handling, which would put the window
            // into context-help mode.
            if (msg == Win32Utility.WM_SYSCOMMAND &&
                (int)wParam == Win32Utility.SC_CONTEXTHELP)
            {
                this.HelpButtonClicked?.Invoke(this, new EventArgs());
                handled = true;
            }

            // Zero is the result Win32 expects when a WM_SYSCOMMAND message has been processed.
            return IntPtr.Zero;
        }

        private void OnHwndSourceDisposed(object sender, EventArgs e)
        {
            if (sender is HwndSource windowSource)
            {
                // Detaches both handlers so the disposed source keeps no delegate pointing back at
                // this window.
                windowSource.Disposed -= this.OnHwndSourceDisposed;
                windowSource.RemoveHook(this.WndProc);
            }
        }
    }
}
