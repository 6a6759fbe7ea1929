/*
 * Reads a stream from its current position to the end and returns a new stream at position zero
 * holding the Base64 text of those bytes as UTF-8, so the bytes of abc become YWJj.
 */
using System.IO;
using System.Text;

namespace IOGuide2.AutoUpdater.Common.Extensions
{
    public static class StreamExtension
    {
        public static Stream ConvertToBase64(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                string base64Str = System.Convert.ToBase64String(memoryStream.ToArray());
                return new MemoryStream(Encoding.UTF8.GetBytes(base64Str));
            }
        }
    }
}
