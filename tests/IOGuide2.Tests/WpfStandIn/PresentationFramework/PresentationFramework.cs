/*
 * Test-only stand-in for the few PresentationFramework types that IOGuide2's non-WPF logic touches on its way, since
 * Mono has no WPF: an Application per thread, whose dispatcher (Mono's WindowsBase) is that thread, so work handed to
 * the UI thread runs in place, collection synchronization that does nothing, user controls whose XAML loads nothing,
 * and the theme attribute of the program's assembly (read by log4net). Mono loads it (and the PresentationCore
 * beside it) from the test folder in place of the framework's assemblies.
 */
using System.Collections;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        [ThreadStatic]
        private static Application t_current;

        public static Application Current => t_current ??= new Application();

        private Application()
        {
            _ = Dispatcher.CurrentDispatcher;
        }

        public Window MainWindow { get; set; }

        public object TryFindResource(object key) => null;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }

    public class Window
    {
        public bool Activate() => true;
    }

    // Types of the message box signatures; their values are compiled into the callers.
    public enum MessageBoxButton { }

    public enum MessageBoxResult { }

    public enum MessageBoxImage { }

    public enum ResourceDictionaryLocation { None, SourceAssembly }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation) { }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
    }
}

namespace System.Windows.Data
{
    public static class BindingOperations
    {
        public static void EnableCollectionSynchronization(IEnumerable collection, object lockObject)
        {
        }
    }
}
