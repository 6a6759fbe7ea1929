/*
 * Common base class for dialog view models shown by the dialog service. The constructor resolves
 * IDialogService from the default SimpleIoc container, fills window defaults, loads the icon and
 * looks up a help bookmark for this view model. Result and close requests are forwarded to that
 * service with this instance as the key. Window event handlers in the view call the On... methods,
 * and subclasses shape closing through CanClose or by overriding those methods.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    public abstract class DialogViewModel : ViewModelBase, IDialogContext
    {
        protected readonly IDialogService _dialogService;
        private string _title;

        public abstract double Width { get; set; }
        public abstract double Height { get; set; }

        public string Title { get => _title; set => Set(ref _title, value); }
        public ImageSource Icon { get; }
        public string ManualBookmark { get; }
        public bool Topmost { get; protected set; }
        public bool HasNoOwner { get; protected set; }
        public double MinWidth { get; protected set; }
        public double MinHeight { get; protected set; }
        public ResizeMode ResizeMode { get; protected set; }
        public WindowStyle WindowStyle { get; protected set; }

        public DialogViewModel(string iconName = null)
        {
            // Resolved at construction, so IDialogService must be registered before any dialog
            // view model is created.
            _dialogService = SimpleIoc.Default.GetInstance<IDialogService>();

            MinWidth = 350d;
            MinHeight = 250d;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            WindowStyle = WindowStyle.SingleBorderWindow;
            Icon = AppManager.This.GetImageResource(iconName);
            // Null when no manual link exists for this view model, which leaves the help button
            // without effect.
            ManualBookmark = LanguageManager.This.GetManualHyperlink(this)?.Bookmark;
        }

        public void SetDialogResult(bool result)
        {
            _dialogService.SetDialogResult(this, result);
        }

        public bool GetDialogResult()
        {
            return _dialogService.GetDialogResult(this);
        }

        public void OnHelpButtonClicked(object sender, EventArgs e)
        {
            // A blank or missing bookmark opens nothing.
            if (!string.IsNullOrWhiteSpace(ManualBookmark))
            {
                AppManager.This.OpenUserManualWindow(ManualBookmark);
            }
        }

        public virtual void OnWindowClosed(object sender, EventArgs e)
        {
            // Tells the dialog service the window has closed, whatever closed it.
            Close();
        }

        public virtual void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!CanClose())
            {
                e.Cancel = true;
            }
        }

        public virtual void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes through the service, and setting Handled stops the key from
                // reaching later handlers.
                Close();
                e.Handled = true;
            }
        }

        public void Close()
        {
            _dialogService.Close(this);
        }

        /// <summary>
        /// The default allows closing. OnWindowClosing cancels the close when an override returns
        /// false.
        /// </summary>
        public virtual bool CanClose()
        {
            return true;
        }
    }
}
