/*
 * View-model side of a dialog. It supplies read-only window settings: title, size limits, icon,
 * resize mode, style, topmost, owner use and manual bookmark. It also handles closing and takes
 * handlers for window events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// Interface for Dialog ViewModels.
    /// </summary>
    public interface IDialogContext
    {
        string Title { get; }
        double Width { get; }
        double Height { get; }
        double MinWidth { get; }
        double MinHeight { get; }
        bool Topmost { get; }
        bool HasNoOwner { get; }
        string ManualBookmark { get; }
        ImageSource? Icon { get; }
        ResizeMode ResizeMode { get; }
        WindowStyle WindowStyle { get; }
        /// <summary>
        /// A plain query, separate from OnWindowClosing, which receives CancelEventArgs and so can
        /// cancel the close.
        /// </summary>
        bool CanClose();
        void Close();
        void SetDialogResult(bool result);
        void OnWindowClosed(object sender, EventArgs e);
        void OnWindowClosing(object sender, CancelEventArgs e);
        void OnWindowKeyDown(object sender, KeyEventArgs e);
        void OnHelpButtonClicked(object sender, EventArgs e);
    }
}
