using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.Commands;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Properties;
using Settings = IOGuide2.Properties.Settings;
using IOGuide2.ViewModel.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace IOGuide2.ViewModel.ViewModels
{
    public class AboutViewModel : DialogViewModel
    {
        #region Properties

        public string ProgramName { get; }
        public string Copyright { get; }

        public Version AppVersion { get; }

        public Version DataVersion { get; }

        /// <summary>
        /// These overrides forward straight to Settings.Default, so any size the view writes back
        /// lands in the settings object rather than in a field.
        /// </summary>
        public override double Width { get => Settings.Default.AboutViewWidth; set => Settings.Default.AboutViewWidth = value; }

        public override double Height { get => Settings.Default.AboutViewHeight; set => Settings.Default.AboutViewHeight = value; }

        #endregion

        #region Commands

        public ICommand OKCommand { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// The string passed to the base is the resource key for the dialog icon.
        /// </summary>
        public AboutViewModel() : base("AboutIcon")
        {
            Title = LanguageManager.This.UI["View.About.Title"];
            HasNoOwner = true;

            ProgramName = "IOGuide2";
            Copyright = AppManager.This.Copyright;
            AppVersion = AppManager.This.AppVersion;
            DataVersion = AppManager.This.DataVersion;

            OKCommand = new RelayCommand(OnOKExecuted);
        }

        #endregion

        #region Methods

        private void OnOKExecuted(object obj)
        {
            Close();
        }

        #endregion

        public void OnAppVersionRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            AppManager.This.OpenUpdateHistoryWindow(UpdateType.App);
        }

        public void OnDataVersionRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            AppManager.This.OpenUpdateHistoryWindow(UpdateType.Data);
        }

        public void OnIconsRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var destination = e.Uri?.ToString();
            if (!string.IsNullOrWhiteSpace(destination))
            {
                try
                {
                    // Process.Start hands the URI string to the shell. If it throws, the empty
                    // catch below ignores the exception and e.Handled stays false.
                    System.Diagnostics.Process.Start(destination);
                    e.Handled = true;
                }
                catch
                {

                }
            }
        }
    }
}
