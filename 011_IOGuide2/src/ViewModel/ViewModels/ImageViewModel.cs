/*
 * Backs the image document view and tracks the selected NA and module from messenger broadcasts.
 * SelectedNA and SelectedModule are set only by those message handlers. ShowCaution reads and
 * writes the shared settings object and is re-announced whenever a settings update message
 * arrives. The drag-mode flags are plain bindable state with no logic here.
 */
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Messages;

namespace IOGuide2.ViewModel.ViewModels
{
    public class ImageViewModel : DocumentViewModelBase
    {
        #region Services

        private readonly ISettingsService _settingsService;

        #endregion

        #region Fields

        private bool _naDragMode;
        private bool _ioDragMode;

        private SolmetorNA _selectedNA;
        private ISolmetorModule _selectedModule;
        #endregion

        #region Properties

        public bool NADragMode
        {
            get => _naDragMode;
            set => Set(ref _naDragMode, value);
        }

        public bool IODragMode
        {
            get => _ioDragMode;
            set => Set(ref _ioDragMode, value);
        }

        public SolmetorNA SelectedNA
        {
            get => _selectedNA;
            private set => Set(ref _selectedNA, value);
        }

        public ISolmetorModule SelectedModule
        {
            get => _selectedModule;
            private set => Set(ref _selectedModule, value);
        }

        /// <summary>
        /// Has no backing field: the value lives in the settings service. Changes made elsewhere
        /// reach the view only through the notice raised in OnSettingsUpdateReceived.
        /// </summary>
        public bool ShowCaution
        {
            get => _settingsService.Settings.ShowCaution;
            set
            {
                _settingsService.Settings.ShowCaution = value;
                RaisePropertyChanged(nameof(ShowCaution));
            }
        }
        #endregion

        #region Commands

        public ICommand CloseCautionCommand { get; }

        #endregion


        public ImageViewModel(ISettingsService settingsService) : base(SingletonBase<Core.Managers.LanguageManager>.This.UI["View.Image.Title"], "ImageIcon", "Image")
        {
            _settingsService = settingsService;

            // Each message type is tied to its handler. Without these registrations the selection
            // properties would never change.
            Messenger.Default.Register<SettingsUpdateMessage>(this, OnSettingsUpdateReceived);
            Messenger.Default.Register<SelectedNAUpdateMessage>(this, OnSelectedNAUpdateReceived);
            Messenger.Default.Register<SelectedModuleUpdateMessage>(this, OnSelectedModuleUpdateReceived);

            CloseCautionCommand = new RelayCommand(OnCloseCautionExecuted);
        }

        /// <summary>
        /// Closing the caution writes false into the shared settings, not only into this view.
        /// </summary>
        private void OnCloseCautionExecuted()
        {
            ShowCaution = false;
        }

        public void OnNAListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item is marked selected, and only when it is an
            // ISolmetorModel. Items that lose selection are not touched here.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is ISolmetorModel module)
            {
                module.IsSelected = true;
            }
        }

        private void OnSelectedNAUpdateReceived(SelectedNAUpdateMessage message)
        {
            SelectedNA = message.NA;
        }

        private void OnSelectedModuleUpdateReceived(SelectedModuleUpdateMessage message)
        {
            SelectedModule = message.Module;
        }

        private void OnSettingsUpdateReceived(SettingsUpdateMessage message)
        {
            RaisePropertyChanged(nameof(ShowCaution));
        }
    }
}
