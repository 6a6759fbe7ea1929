/*
 * Base startup sequence shared by the application's window modes. The constructor stores the
 * process command line, parses the raw arguments into the mode's command-line type, then runs
 * SettingsUpgrade and Initialize in that order. Run later resolves and shows the main window. Once
 * the window's native handle exists, every Win32 message it receives is routed to the derived
 * WndProc through an HwndSource hook.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Threading.Tasks;

using CommonServiceLocator;

using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.Models;

using IOGuide2.ViewModel.ViewModels;
using IOGuide2.Utilities;

namespace IOGuide2.Bootstrappers
{
    abstract class Bootstrapper<TWindow, TCommandLine> : IBootstrapper where TWindow : Window where TCommandLine : ICommandLine, new()
    {
        #region Properties
        ICommandLine IBootstrapper.CommandLine  => CommandLine;
        public Core.CommandLines.ProcessCommandLine ProcessCommandLine  { get; }
        public TCommandLine         CommandLine     { get; private set; }
        private HwndSource          _hWndSource;
        #endregion

        #region Constructors
        public Bootstrapper(Core.CommandLines.ProcessCommandLine processCommandLine, IEnumerable<string> args)
        {
            ProcessCommandLine  = processCommandLine;

            // Parsing happens before the abstract calls, so Initialize can already read
            // CommandLine.
            CommandLine = CommandLineUtility.Parse<TCommandLine>(args);
            
            SettingsUpgrade();
            // Both abstract calls run from the base constructor, before any derived constructor
            // body, so overrides may only use state set here or by field initializers.
            Initialize();
        }
        #endregion

        #region Methods
        public virtual Task LoadAsync() => Task.CompletedTask;
        public virtual void Run(App app)
        {
            app.MainWindow = ServiceLocator.Current.GetInstance<TWindow>();
            // Subscribed before Show, because Show creates the native handle and raises
            // SourceInitialized; subscribing afterwards would miss the event and no hook would be
            // added.
            app.MainWindow.SourceInitialized += OnMainWindowSourceInitialized;
            app.MainWindow.Show();
            app.MainWindow.Activate();
        }

        private void OnMainWindowSourceInitialized(object sender, System.EventArgs e)
        {
            if (sender is Window window)
            {
                _hWndSource = PresentationSource.FromVisual(window) as HwndSource;
                // From here on every message to the main window passes through the derived WndProc
                // before default handling.
                _hWndSource.AddHook(WndProc);
            }
        }

        public virtual void CleanUp() { }
        #endregion

        #region Abstracts
        protected abstract void     Initialize();
        protected abstract void     SettingsUpgrade();
        public    abstract nint     WndProc(nint hWnd, int msg, nint wParam, nint lParam, ref bool handled);
        #endregion
    }
}
