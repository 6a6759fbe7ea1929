/*
 * Forwards log entries to the WPF-UI snackbar service, which is injected once and used for every
 * entry, showing info and error entries through extension helpers.
 */
using ModbusProtocolMessenger.Extensions;

namespace ModbusProtocolMessenger.Models
{
    internal class SnackbarLogger : ILogger
    {
        private readonly Wpf.Ui.ISnackbarService _snackbarService;

        public SnackbarLogger(Wpf.Ui.ISnackbarService snackbarService)
        {
            _snackbarService = snackbarService;
        }

        public void WriteLog(LogLevel level, string header, string message)
        {
            // Any level other than Info or Error matches no case and shows nothing.
            switch (level)
            {
                case LogLevel.Info:
                    _snackbarService.ShowInfo(header, message);
                    break;
                case LogLevel.Error:
                    _snackbarService.ShowError(header, message);
                    break;
            }
        }
    }
}
