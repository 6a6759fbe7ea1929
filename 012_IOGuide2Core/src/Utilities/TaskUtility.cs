/*
 * Provides async helpers. A precise delay sleeps most of the interval with Task.Delay and spins
 * out the rest against the Stopwatch. Retry wrappers rerun an async action until it succeeds, hits
 * a fatal exception or runs out of attempts. WithCancellation extensions stop waiting for a task
 * when a token fires, without stopping the task itself.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Utilities;

public static class TaskUtility
{
    private const int MinDelayThreshold = 20;
    private const int WindowTimerResolution = 15;

    /// <summary>
    /// Stopwatch ticks per millisecond, used to turn the delay into a timestamp deadline.
    /// </summary>
    private static readonly double _tickFrequency = Stopwatch.Frequency / 1000.0;

    public static async Task PreciseDelay(int millisecondsDelay, CancellationToken cancellationToken)
    {
        if (millisecondsDelay > 0)
        {
            // The deadline is fixed before any waiting, so if Task.Delay returns late the spin is
            // simply shorter.
            long ticks = Stopwatch.GetTimestamp() + (long)(millisecondsDelay * _tickFrequency);

            // Delays of 20 ms or less are spun in full; longer ones sleep all but 15 ms first,
            // e.g. 100 ms sleeps 85 ms and then spins up to the deadline.
            if (millisecondsDelay > MinDelayThreshold)
            {
                await Task.Delay(millisecondsDelay - WindowTimerResolution, cancellationToken);
            }

            while (Stopwatch.GetTimestamp() < ticks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Thread.SpinWait(10);
            }
        }
    }

    public static async Task<T> RetryAsync<T>(Func<Task<T>> action, Func<Exception, bool> isFatal, CancellationToken cancellationToken, int maxRetries = 3)
    {
        // With maxRetries of zero or less the action never runs and default is returned.
        for (int i = 0; i < maxRetries; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                return await action();
            }
            catch (Exception ex)
            {
                // Non-fatal failures are swallowed and retried at once, with no pause; the last
                // attempt and any fatal error rethrow with the original stack.
                if (isFatal(ex) || i == maxRetries - 1)
                {
                    throw;
                }
            }
        }

        return default!;
    }

    public static async Task RetryAsync(Func<Task> action, Func<Exception, bool> isFatal, CancellationToken cancellationToken, int maxRetries = 3)
    {
        await RetryAsync(async () =>
        {
            await action();
            return true;

        }, isFatal, cancellationToken, maxRetries);
    }

    public static async Task WithCancellation(this Task task, CancellationToken cancellationToken)
    {
        // If the token fires first, the wait ends with a cancellation exception and the task is
        // left running; otherwise awaiting the task yields its own result or exception.
        await InternalWaitAsync(task, cancellationToken);
        await task;
    }

    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
    {
        await InternalWaitAsync(task, cancellationToken);
        return await task;
    }

    private static async Task InternalWaitAsync(Task task, CancellationToken cancellationToken)
    {
        // RunContinuationsAsynchronously keeps the wait's continuation from running inline on the
        // thread that calls Cancel.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        using var _ = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));

        Task completedTask = await Task.WhenAny(task, tcs.Task);
        await completedTask;  // 완료된 작업에 대해 await하여 예외 전파
    }
}
