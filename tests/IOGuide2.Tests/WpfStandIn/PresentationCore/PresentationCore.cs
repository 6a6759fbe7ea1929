/*
 * Test-only stand-in for PresentationCore (Mono has no WPF): the image types that tool items, view models and the
 * document services hold, elements whose rendering is a blank bitmap, which the encoder writes as a PNG, the assembly
 * attribute the WPF build gives the program for its content files (read by log4net), and the command manager a
 * project notifies when its communication starts or stops.
 */
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    public class UIElement : Media.Visual
    {
        public Size DesiredSize { get; }

        public void Measure(Size availableSize)
        {
        }

        public void Arrange(Rect finalRect)
        {
        }

        public void UpdateLayout()
        {
        }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }

    public abstract class Visual
    {
    }

    public struct PixelFormat
    {
    }

    public static class PixelFormats
    {
        public static PixelFormat Pbgra32 => default;
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; } = 1;

        public int PixelHeight { get; protected set; } = 1;
    }

    public sealed class BitmapImage : BitmapSource
    {
    }

    public sealed class RenderTargetBitmap : BitmapSource
    {
        public RenderTargetBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat)
        {
            (PixelWidth, PixelHeight) = (pixelWidth, pixelHeight);
        }

        public void Render(Visual visual)
        {
        }
    }

    public sealed class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source) => new BitmapFrame { PixelWidth = source.PixelWidth, PixelHeight = source.PixelHeight };
    }

    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        public void Save(Stream stream)
        {
            using var bitmap = new System.Drawing.Bitmap(Frames[0].PixelWidth, Frames[0].PixelHeight);
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        }
    }

    public sealed class PngBitmapEncoder : BitmapEncoder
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
