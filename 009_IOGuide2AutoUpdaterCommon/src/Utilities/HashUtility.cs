/*
 * Computes the 32-byte SHA-256 hash of a stream from its current position to its end.
 */
using System.IO;
using System.Security.Cryptography;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public static class HashUtility
    {
        public static byte[] ComputeHash(Stream inputStream)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(inputStream);
            }
        }
    }
}
