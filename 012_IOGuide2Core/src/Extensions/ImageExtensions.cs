/*
 * Turns a WPF or GDI+ image into PNG bytes, Base64-encodes them and puts BASE64_PREFIX in front. A
 * null image gives null, not a prefixed empty string.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace IOGuide2.Core.Extensions
{
    /// <summary>
    /// Images as PNG data in the "base64:" form that MigraDoc takes as an image name.
    /// </summary>
    public static class ImageExtensions
    {
        public const string BASE64_PREFIX = "base64:";

        public static string ToBase64String(this BitmapSource image)
        {
            if (image is null)
            {
                return null;
            }

            var encoder = new PngBitmapEncoder();
            // BitmapFrame wraps the source as the single frame the PNG encoder saves.
            encoder.Frames.Add(BitmapFrame.Create(image));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            // ToArray returns only the bytes written, not the stream's spare buffer capacity.
            return BASE64_PREFIX + Convert.ToBase64String(stream.ToArray());
        }

        public static string ToBase64String(this System.Drawing.Image image)
        {
            if (image is null)
            {
                return null;
            }

            using var stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            return BASE64_PREFIX + Convert.ToBase64String(stream.ToArray());
        }
    }
}
