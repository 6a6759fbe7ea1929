/*
 * Runs work on the current WPF application's dispatcher. When there is no current Application,
 * CheckAccess returns false and both invoke methods do nothing. Invoke blocks until the action has
 * run, at Send priority by default. BeginInvoke only queues it, at Normal priority.
 */
using System.Windows;
using System.Windows.Threading;

namespace IOGuide2.Core.Utilities;
public static class DispatcherUtility
{
    public static bool CheckAccess()
    {
        return Application.Current?.Dispatcher.CheckAccess() ?? false;
    }

    public static void Invoke(System.Action action, DispatcherPriority priority = DispatcherPriority.Send)
    {
        Application.Current?.Dispatcher?.Invoke(action, priority);
    }

    public static void BeginInvoke(System.Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        Application.Current?.Dispatcher?.BeginInvoke(action, priority);
    }
}
