/*
 * Adds an awaitable wait for a process exit that also ends on a timeout or on the caller's
 * cancellation.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace AutoUpdater.Client.Utilities
{
    static class ProcessUtility
    {
        /// <summary>
        /// Waits asynchronously for the process to exit.
        /// </summary>
        /// <param name="process">The process to wait for.</param>
        /// <param name="timeout">The maximum time to wait, in milliseconds.</param>
        /// <param name="cancelToken">A cancellation token. If invoked, the task will complete 
        /// immediately.</param>
        /// <returns>A Task representing waiting for the process to end.</returns>
        public static Task WaitForExitAsync(this Process process, int timeout, CancellationToken cancelToken)
        {
            if (process.HasExited) return Task.CompletedTask;

            var timeoutCts = new CancellationTokenSource(timeout);
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, timeoutCts.Token);
            // TrySetResult is used because exit and cancellation may both fire and the first wins.
            // The task never faults or cancels, so callers check HasExited and the token
            // themselves.
            var tcs = new TaskCompletionSource<object>();

            // Exited is raised only when EnableRaisingEvents is true.
            process.EnableRaisingEvents = true;
            process.Exited += (s, e) => tcs.TrySetResult(null);

            // Register cancellation callback
            var registration = linkedCts.Token.Register(() => tcs.TrySetResult(null));

            // Release the timer, the linked source and the registration once the wait ends.
            tcs.Task.ContinueWith(_ =>
            {
                registration.Dispose();
                linkedCts.Dispose();
                timeoutCts.Dispose();
            }, TaskScheduler.Default);

            return tcs.Task;
        }
    }
}
