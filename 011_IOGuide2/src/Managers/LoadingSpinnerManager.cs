/*
 * Animates a text spinner for the UI. A dispatcher timer started in the constructor moves
 * SpinnerText through four line characters every 100 ms, and each change goes through Set so bound
 * views can follow it.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Models;
using System;
using System.Windows.Threading;

namespace IOGuide2.Managers
{
    internal class LoadingSpinnerManager : SingletonBase<LoadingSpinnerManager>
    {
        private const int TICK = 100;
        private readonly string[] _spinnerChars = { "─", "╲", "│", "╱" };
        private int _spinnerIndex = 0;
        private string _spinnerText;
        public string SpinnerText
        {
            get => _spinnerText; private set => Set(ref _spinnerText, value);
        }

        private DispatcherTimer _spinnerTimer;

        protected LoadingSpinnerManager()
        {
            SetupSpinner();
        }

        private void SetupSpinner()
        {
            _spinnerTimer = new DispatcherTimer();
            _spinnerTimer.Interval = TimeSpan.FromMilliseconds(TICK);
            _spinnerTimer.Tick += OnSpinnerTick;
            _spinnerTimer.Start();
        }
        private void OnSpinnerTick(object sender, EventArgs e)
        {
            SpinnerText = _spinnerChars[_spinnerIndex];
            // Wraps the index with modulo so the four characters cycle without end; e.g. index 3
            // becomes 0.
            _spinnerIndex = (_spinnerIndex + 1) % _spinnerChars.Length;
        }
    }
}
