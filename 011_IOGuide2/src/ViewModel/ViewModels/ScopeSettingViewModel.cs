/*
 * Backs a small tool-window dialog for one NA that holds a single IO check-box state and closes
 * with a true result on OK.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    public class ScopeSettingViewModel : DialogViewModel
    {
        #region Fields

        private bool _isIOChecked;

        #endregion

        #region Properties

        public override double Width { get; set; } = 350;
        public override double Height { get; set; } = 175;
        public ICommand OKCommand { get; }
        public SolmetorNA NA { get; }

        public bool IsIOChecked
        {
            get => _isIOChecked;
            // Only stored and announced here; nothing else in this dialog reads it.
            set => Set(ref _isIOChecked, value);
        }

        #endregion

        #region Constructor

        public ScopeSettingViewModel(string title, SolmetorNA na) : base(null)
        {
            Title = title;
            NA = na ?? throw new ArgumentNullException(nameof(na));

            OKCommand = new RelayCommand(OnOKExecuted);
            // The minimum size is taken from the initial 350 by 175, so the dialog cannot be
            // shrunk below its starting size.
            MinWidth = Width;
            MinHeight = Height;
            WindowStyle = WindowStyle.ToolWindow;
        }

        #endregion

        #region CanExecute
        private void OnOKExecuted(object obj) => SetDialogResult(true);

        #endregion
    }
}
