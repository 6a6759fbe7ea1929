using System.Windows.Input;
using GalaSoft.MvvmLight;
using CommunityToolkit.Mvvm.Input;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    /// <summary>
    /// Anchorable pane을 표현할 ViewModel의 기본형식
    /// </summary>
    public class AnchorableViewModelBase : ViewModelBase, IViewModel
    {
        private bool _isVisible = true;

        private bool _isActive;

        private bool _isSelected;

        /// <summary>
        /// Anchorable pane에 표시될 제목
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Anchorable pane에 표시될 아이콘 리소스 키
        /// </summary>
        public string Icon { get; }

        /// <summary>
        /// Anchorable pane의 ContentId 값
        /// </summary>
        public string ContentId { get; }

        /// <summary>
        /// Anchorable pane의 활성화 여부
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set => Set(ref _isActive, value);
        }

        /// <summary>
        /// Anchorable pane의 가시화 여부
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set => Set(ref _isVisible, value);
        }

        /// <summary>
        /// Anchorable pane의 선택 여부
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set => Set(ref _isSelected, value);
        }

        /// <summary>
        /// Help 명령
        /// </summary>
        public ICommand HelpCommand { get; }

        public AnchorableViewModelBase(string title, string icon, string contentId)
        {
            Title = title;
            Icon = icon;
            ContentId = contentId;
            HelpCommand = new RelayCommand(OnHelpExecuted);
        }

        /// <summary>
        /// Anchorable pane의 가시화 및 활성화 설정
        /// </summary>
        public void Focus()
        {
            IsVisible = true;
            IsActive = true;
        }

        private void OnHelpExecuted() => AppManager.This.OpenUserManualWindow(Title);
    }
}
