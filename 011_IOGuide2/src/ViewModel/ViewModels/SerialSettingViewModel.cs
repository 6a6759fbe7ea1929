/*
 * Edits the four serial port parameters in a small tool window, starting from a given
 * SerialSetting. After OK sets a true dialog result, the caller reads the edited values back
 * through the SerialSetting property.
 */
using GalaSoft.MvvmLight.Command;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    public class SerialSettingViewModel : DialogViewModel
    {
        #region Private Fields
        private int _baudrate;
        private int _dataBits;
        private Parity _parity;
        private StopBits _stopBits;
        #endregion

        public int BaudRate
        {
            get => _baudrate;
            set => Set(ref _baudrate, value);
        }

        public int DataBits
        {
            get => _dataBits;
            set => Set(ref _dataBits, value);
        }

        public Parity Parity
        {
            get => _parity;
            set => Set(ref _parity, value);
        }

        public StopBits StopBits
        {
            get => _stopBits;
            set => Set(ref _stopBits, value);
        }

        /// <summary>
        /// A new SerialSetting is built on each read, so the caller gets a snapshot of the current
        /// fields. The object passed to the constructor is only read from and is never changed
        /// here.
        /// </summary>
        public SerialSetting SerialSetting => new SerialSetting
        {
            BaudRate = BaudRate,
            DataBits = DataBits,
            Parity = Parity,
            StopBits = StopBits
        };

        public ICommand OKCommand { get; }

        #region Inherited from DialogViewModel
        public override double Width { get; set; } = 300d;
        public override double Height { get; set; } = 265d;
        #endregion

        public SerialSettingViewModel(SerialSetting serialSetting)
            : base(null)
        {
            Title = LanguageManager.This.UI["Model.CommBus.RTU.Property.SerialSetting.Name"];

            // The minimum size is taken from the fixed defaults of 300 by 265, so the window
            // cannot be made smaller than the size it opens at.
            MinWidth = Width;
            MinHeight = Height;
            WindowStyle = WindowStyle.ToolWindow;

            OKCommand = new RelayCommand(OnOKExecuted);

            // A null serialSetting fails here, on the first member access.
            BaudRate = serialSetting.BaudRate;
            DataBits = serialSetting.DataBits;
            Parity = serialSetting.Parity;
            StopBits = serialSetting.StopBits;
        }

        private void OnOKExecuted() => SetDialogResult(true);
    }
}
