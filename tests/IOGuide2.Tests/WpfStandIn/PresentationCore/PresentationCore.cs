/*
 * Test-only stand-in for PresentationCore (Mono has no WPF): the image type that tool items and view models hold, and
 * the command manager a project notifies when its communication starts or stops.
 */
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static void InvalidateRequerySuggested()
        {
        }
    }
}
