/*
 * Shows a stack trace string in a dialog that has a close command. The text is fixed at
 * construction, and the dialog size is kept in application settings, so the last size is reused
 * for every stack trace shown.
 */
using GalaSoft.MvvmLight.Command;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    public class StackTraceViewModel : DialogViewModel
    {
        #region Inherited From DialogViewModel
        public override double Width
        {
            get => IOGuide2.Properties.Settings.Default.StackTraceViewWidth;
            set => IOGuide2.Properties.Settings.Default.StackTraceViewWidth = value;
        }

        public override double Height
        {
            get => IOGuide2.Properties.Settings.Default.StackTraceViewHeight;
            set => IOGuide2.Properties.Settings.Default.StackTraceViewHeight = value;
        }
        #endregion

        public string StackTrace { get; }
        public ICommand CloseCommand { get; }

        public StackTraceViewModel(string stackTrace)
            : base("StackIcon")
        {
            Title = LanguageManager.This.UI["View.StackTrace.Title"];
            StackTrace = stackTrace;

            CloseCommand = new RelayCommand(OnCloseExecuted);
        }

        /// <summary>
        /// Closing reports a true dialog result, since the dialog only displays text and has
        /// nothing to cancel.
        /// </summary>
        private void OnCloseExecuted() => SetDialogResult(true);
    }
}
