/*
 * Test-only stand-in for PresentationCore (Mono has no WPF): the image type that tool items and view models hold, the
 * assembly attribute the WPF build gives the program for its content files (read by log4net), and the command manager
 * a project notifies when its communication starts or stops.
 */
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Resources
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AssemblyAssociatedContentFileAttribute : Attribute
    {
        public AssemblyAssociatedContentFileAttribute(string relativeContentFilePath) { }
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
