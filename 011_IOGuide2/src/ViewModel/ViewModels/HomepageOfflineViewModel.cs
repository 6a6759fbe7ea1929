/*
 * Backs the offline homepage view. It shows the homepage image from the image service, and its one
 * command asks the shared HomepageViewModel to switch to online mode.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IOGuide2.Core.Services;

namespace IOGuide2.ViewModel.ViewModels
{
    public class HomepageOfflineViewModel : ViewModelBase
    {
        #region Services

        private readonly IImageService _imageService;

        #endregion

        #region Fields

        private readonly HomepageViewModel _homepageViewModel;

        #endregion

        #region Properties

        public ImageSource HomepageImage { get; }

        #endregion

        #region Commands

        public ICommand OnlineCommand { get; }

        #endregion

        public HomepageOfflineViewModel(IImageService imageService, HomepageViewModel homepageViewModel)
        {
            // Both dependencies are required, and a null argument throws during construction.
            _imageService = imageService ?? throw new NullReferenceException(nameof(imageService));
            _homepageViewModel = homepageViewModel ?? throw new NullReferenceException(nameof(homepageViewModel));
            HomepageImage = _imageService.HomepageImage;
            OnlineCommand = new RelayCommand(OnOnlineExecuted);
        }

        /// <summary>
        /// Switching modes is delegated entirely to the parent homepage view model.
        /// </summary>
        private void OnOnlineExecuted() => _homepageViewModel.GoOnline();
    }
}
