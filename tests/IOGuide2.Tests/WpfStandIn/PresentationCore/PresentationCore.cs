/*
 * Test-only stand-in for PresentationCore (Mono has no WPF): the image type that tool items and view models hold, and
 * the assembly attribute the WPF build gives the program for its content files (read by log4net).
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
