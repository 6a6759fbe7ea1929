using System;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    public class SplashScreenWindowViewModel : ViewModelBase
    {
        #region Fields

        private string _message;

        #endregion

        #region Properties

        /// <summary>The program's name</summary>
        public string ProgramName { get; }
        /// <summary>The version of the program</summary>
        public Version AppVersion { get; }
        /// <summary>The program's copyright</summary>
        public string Copyright { get; }

        /// <summary>The messages to be displayed on the splash screen</summary>
        public string Message
        {
            get => _message;
            internal set => Set(ref _message, value);
        }

        #endregion

        public SplashScreenWindowViewModel()
        {
            ProgramName = "IOGuide2";
            Copyright = SingletonBase<AppManager>.This.Copyright;
            AppVersion = SingletonBase<AppManager>.This.AppVersion;
        }
    }
}
