/*
 * Splash dialog that changes the IP address of one network adapter. Inside CommManager's
 * configuration-checked wrapper, it reads the current address and asks the user for a new one in a
 * window opened on the UI thread. It then writes the new address, pauses, and restarts the
 * adapter. NewIP is non-null only when every step succeeded, so callers use it to tell whether the
 * address changed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel
{
    internal class ChangeIPAddressSplashViewModel : AsyncDialogViewModel<Task>
    {
        private readonly SolmetorNA _na;
        public IPAddress NewIP { get; private set; }

        public ChangeIPAddressSplashViewModel(SolmetorNA na)
            : base()
        {
            _na = na;
            LoadingText = LanguageManager.This.UI["Common.Text.Comparing"];
        }

        protected override async Task GetWorkingTask()
        {
            await CommManager.This.RunAsyncWithCheckConfiguration(_na, false, _cts.Token, (async () =>
            {
                try
                {
                    // Cleared first, so a declined, cancelled or failed run never reports an
                    // address.
                    NewIP = null;
                    // From here on the cancel button is disabled, and the remaining steps run to
                    // completion or failure.
                    IsCancellable = false;

                    LoadingText = LanguageManager.This.UI["View.ChangeIPAddress.Text.Retrieving"];

                    await _na.IPAddressCommParam.ReadAsync(_cts.Token);

                    IPAddress currentIP = new IPAddress(_na.IPAddressCommParam.OnlineRawValue);

                    LoadingText = LanguageManager.This.UI["View.ChangeIPAddress.Text.Changing"];

                    IPAddress newIP = null;
                    // This code runs on a thread-pool thread, so the window is opened
                    // synchronously on the dispatcher at Send priority. A null answer means the
                    // user declined, and the method returns with NewIP still null.
                    DispatcherUtility.Invoke(() => newIP = AppManager.This.OpenChangeIPAddressWindow(currentIP), DispatcherPriority.Send);
                    if (newIP == null)
                        return;

                    await CommManager.This.ChangeIPAddressAsync(_na, newIP, _cts.Token);

                    LoadingText = LanguageManager.This.UI["View.ChangeIPAddress.Text.Restarting"];

                    // Short pause between writing the address and restarting the adapter; it still
                    // observes the token.
                    await Task.Delay(500, _cts.Token);

                    await CommManager.This.RestartNetworkAdapterAsync(_na, _cts.Token);

                    NewIP = newIP;
                }
                finally
                {
                    // Runs on every exit path, including the early return and any exception.
                    _na.SetParameterOffline();
                }
            }));
        }
    }
}
