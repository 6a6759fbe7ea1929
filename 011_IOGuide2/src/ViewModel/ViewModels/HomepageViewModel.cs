/*
 * Home page document that switches its shown content between an online and an offline child view
 * model, both built once in the constructor with this instance passed in. It starts offline.
 * GoOnline swaps in the online view and tells it to load the home page, and GoOffline swaps back.
 */
using IOGuide2.Core.Managers;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Services;

namespace IOGuide2.ViewModel.ViewModels
{
    public class HomepageViewModel : DocumentViewModelBase
    {
        private readonly HomepageOnlineViewModel _onlineViewModel;

        private readonly HomepageOfflineViewModel _offlineViewModel;

        private GalaSoft.MvvmLight.ViewModelBase _currentViewModel;

        public GalaSoft.MvvmLight.ViewModelBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set => Set(ref _currentViewModel, value);
        }
        
        public HomepageViewModel(
            ISettingsService settingsService, IImageService imageService)
            : base(LanguageManager.This.UI["View.Homepage.Title"], "HomepageIcon", "Homepage")
        {
            _onlineViewModel = new HomepageOnlineViewModel(settingsService, this);
            _offlineViewModel = new HomepageOfflineViewModel(imageService, this);
            GoOffline();
        }

        public void GoOnline()
        {
            CurrentViewModel = _onlineViewModel;
            // Runs after the swap on every call, so the home page reloads even when the online
            // view was already shown.
            _onlineViewModel.GoHomepage();
        }

        public void GoOffline()
        {
            CurrentViewModel = _offlineViewModel;
        }
    }
}
