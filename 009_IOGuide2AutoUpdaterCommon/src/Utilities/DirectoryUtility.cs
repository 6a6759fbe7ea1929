/*
 * Creates a missing directory, optionally marked hidden.
 */
using System.IO;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public class DirectoryUtility
    {
        public static void EnsureFileDirectoryExists(string filePath, bool isHidden = false)
        {
            EnsureDirectoryExists(Path.GetDirectoryName(filePath), isHidden);
        }

        public static void EnsureDirectoryExists(string path, bool isHidden = false)
        {
            if (Directory.Exists(path) == false)
            {
                var dirInfo = Directory.CreateDirectory(path);

                // The Hidden attribute is set only on a directory this call creates; an existing
                // directory is left unchanged.
                if (isHidden)
                {
                    dirInfo.Attributes |= FileAttributes.Hidden;
                }
            }
        }
    }
}
