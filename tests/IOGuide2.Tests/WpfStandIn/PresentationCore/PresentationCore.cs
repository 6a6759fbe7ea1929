/*
 * Test-only stand-in for PresentationCore (Mono has no WPF): the image type that tool items and view models hold.
 */
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
