/*
 * Test-only stand-in for the one WPF member the models use: Application.Current.Dispatcher.Invoke
 * runs the action at once, on the calling thread.
 */
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new Application();
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void Invoke(Action action) => action();
    }
}
