/*
 * Lets the user replace a unit's address: every change to NewIP revalidates it, keeps at most one
 * error entry for it, raises ErrorsChanged and makes OKCommand re-check whether it can run. OK,
 * from the command or the Enter key, needs no error, non-empty text that differs from the current
 * address, and AppManager's confirmation before closing with a true result; Escape closes with
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "IP 주소 변경")]
    [ManualHyperlink("en-US", "Change IP Address")]
    internal class ChangeIPAddressViewModel : DialogViewModel, INotifyDataErrorInfo
    {
        public override double Width { get; set; } = 320;
        public override double Height { get; set; } = 210;


        public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;
        public string CurrentIP { get; }
        private string _newIP;
        public string NewIP
        {
            get => _newIP;
            set
            {
                // Validation and the command refresh run only when Set reports that the value
                // actually changed.
                if (Set(ref _newIP, value))
                {
                    ValidateIPAddress();
                    OKCommand.NotifyCanExecuteChanged();

                }
            }
        }

        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public IRelayCommand OKCommand { get; }



        public ChangeIPAddressViewModel(IPAddress currentIP)
            : base("ChangeIPIcon")
        {

            Title = SingletonBase<IOGuide2.Core.Managers.LanguageManager>.This.UI["View.ChangeIPAddress.Header"];
            MinWidth = Width;
            MinHeight = Height;
            ResizeMode = ResizeMode.NoResize;


            CurrentIP = currentIP.ToString();

            OKCommand = new RelayCommand(OnOKExecuted, CanExecuteOK);

            // Runs once so the empty starting value already counts as an error and OK starts
            // disabled.
            ValidateIPAddress();
        }

        private void ValidateIPAddress()
        {

            if (_errors.ContainsKey(nameof(NewIP)))
            {
                _errors.Remove(nameof(NewIP));
            }

            // The part count rejects forms that TryParse alone would accept: for example "10.1"
            // splits into 2 parts and fails, and IPv6 text such as "::1" yields 1 part.
            if (string.IsNullOrEmpty(NewIP) ||
                NewIP.Split('.').Length != 4 ||
                !IPAddress.TryParse(NewIP, out _))
            {
                _errors[nameof(NewIP)] = new List<string>() { SingletonBase<IOGuide2.Core.Managers.LanguageManager>.This.UI["View.ChangeIPAddress.Text.InvalidIPAddress"] };
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewIP)));
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null when the named property has no recorded error; a null name is looked up
            // as the empty string.
            if (!_errors.ContainsKey(propertyName ?? string.Empty))
            {
                return null;
            }

            return _errors[propertyName];
        }

        private void OnOKExecuted()
        {
            // Checked again because the Enter key calls this method directly, bypassing the
            // command's own can-execute gate.
            if (!CanExecuteOK())
            {
                return;
            }

            if (SingletonBase<AppManager>.This.ConfirmChangeIPAddress())
            {
                SetDialogResult(true);
            }
        }

        private bool CanExecuteOK()
        {
            if (HasErrors ||
                string.IsNullOrEmpty(NewIP) ||
                CurrentIP == NewIP)
            {
                return false;
            }

            return true;
        }


        public void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnOKExecuted();
                // Marking the key handled stops other handlers from acting on it after the dialog
                // has.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                SetDialogResult(false);
                e.Handled = true;
            }
        }
    }
}
