/*
 * State of the progress window, fed by the messages the updater sends. The updater runs on
 * thread-pool threads, so only plain values are set here and WPF brings them to the view.
 */
using System.Threading;
using AutoUpdater.Client.Managers;
using AutoUpdater.Client.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace AutoUpdater.Client.ViewModels
{
    public class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// The header starts as the localized "UpdateInProgress" text until a HeaderUpdateMessage
        /// replaces it.
        /// </summary>
        private string _header = LocalizationManager.This["UpdateInProgress"];
        private string _status;
        private int _value;
        /// <summary>
        /// With _value at 0, the start reads as 0 of 1 rather than a range of zero.
        /// </summary>
        private int _maximum = 1;
        /// <summary>
        /// Progress starts without a count until a SetIndeterminateMessage turns this off.
        /// </summary>
        private bool _isIndeterminate = true;
        /// <summary>
        /// False until the updater says otherwise, so closing the window before then cancels
        /// nothing.
        /// </summary>
        private bool _isCancellable;

        public string Header { get => _header; set => Set(ref _header, value); }

        public string Status { get => _status; set => Set(ref _status, value); }

        public int Value { get => _value; set => Set(ref _value, value); }

        public int Maximum { get => _maximum; set => Set(ref _maximum, value); }

        public bool IsIndeterminate { get => _isIndeterminate; set => Set(ref _isIndeterminate, value); }

        public bool IsCancellable { get => _isCancellable; set => Set(ref _isCancellable, value); }

        public RelayCommand CancelCommand { get; }

        public MainWindowViewModel(CancellationTokenSource cancelTokenSource)
        {
            // Cancels the same token source App passes to the updater.
            this.CancelCommand = new RelayCommand(cancelTokenSource.Cancel);

            // Each handler is registered with this instance as recipient and runs on whichever
            // thread sends the message.
            Messenger.Default.Register<HeaderUpdateMessage>(this, m => this.Header = m.Header);
            Messenger.Default.Register<StatusUpdateMessage>(this, m => this.Status = m.Status);
            Messenger.Default.Register<ProgressUpdateMessage>(this, m =>
            {
                // Maximum is set before Value, so a new Value above the old Maximum is not
                // measured against the old range.
                this.Maximum = m.Maximum;
                this.Value = m.Value;
            });
            Messenger.Default.Register<SetIndeterminateMessage>(this, m => this.IsIndeterminate = m.IsIndeterminate);
            Messenger.Default.Register<SetCancellableMessage>(this, m => this.IsCancellable = m.IsCancellable);
        }
    }
}
