/*
 * Holds the address shown by the online homepage view, starting at the configured homepage URL.
 * Every assignment to Url passes through CorrectionToUri. Home resets the address to the
 * configured URL, and Offline hands control back to the shared HomepageViewModel.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IOGuide2.Core.Services;

namespace IOGuide2.ViewModel.ViewModels
{
    public class HomepageOnlineViewModel : ViewModelBase
    {
        #region Services

        private readonly ISettingsService _settingsService;

        #endregion

        #region Fields

        private readonly HomepageViewModel _homepageViewModel;
        private string _url;

        #endregion

        #region Properties

        public string Url
        {
            get => _url;
            set
            {
                // The comparison uses the stored, corrected value, while the incoming value is the
                // raw text.
                if(Url != value)
                {
                    _url = CorrectionToUri(value);
                    RaisePropertyChanged(nameof(Url));
                }
            }
        }

        #endregion

        #region Commands

        public ICommand OfflineCommand { get; }
        public ICommand HomeCommand { get; }

        #endregion

        public HomepageOnlineViewModel(ISettingsService settingsService, HomepageViewModel homepageViewModel)
        {
            _settingsService = settingsService ?? throw new NullReferenceException(nameof(settingsService));
            _homepageViewModel = homepageViewModel ?? throw new NullReferenceException(nameof(homepageViewModel));
            HomeCommand = new RelayCommand(HomeCommandExecute);
            OfflineCommand = new RelayCommand(OfflineCommandExecute);
            GoHomepage();
        }

        public void GoHomepage()
        {
            Url = _settingsService.Settings.HomepageURL;
        }

        private static string CorrectionToUri(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return "about:blank";

            if(!url.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) && !url.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
                return "https://" + url;

            return url;
        }

        private void HomeCommandExecute() => GoHomepage();
        private void OfflineCommandExecute() => _homepageViewModel.GoOffline();

        /// <summary>
        /// Pressing Return pushes the text box's text into its binding source, which runs the Url
        /// setter, and then clears keyboard focus. Other keys are left alone.
        /// </summary>
        public void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                if (sender is TextBox textBox)
                {
                    var exp = textBox.GetBindingExpression(TextBox.TextProperty);
                    if(exp != null)
                    {
                        exp.UpdateSource();
                        Keyboard.ClearFocus();
                    }
                }
            }
        }
    }
}
