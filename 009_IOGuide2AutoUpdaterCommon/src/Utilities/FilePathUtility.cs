/*
 * Builds local install paths under an App folder and a Data folder, and builds server object keys
 * joined with forward slashes.
 */
using System;
using System.IO;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public static class FilePathUtility
    {
        public static readonly string AppVersionFileName = "IOGuide2.exe";
        public static readonly string DataVersionFileName = "Version";
        
        public const string SLASH = "/";
        public const string MANIFEST_FILE_EXTENSION = ".manifest";

        public static string GetAppAbsolutePath(string path)
        {
            return Path.Combine(path, "App"); 
        }

        public static string GetDataAbsolutePath(string path)
        {
            return Path.Combine(path, "Data");
        }

        public static string GetAppVersionAbsolutePath(string path)
        {
            return Path.Combine(GetAppAbsolutePath(path), AppVersionFileName);
        }

        public static string GetDataVersionAbsolutePath(string path)
        {
            return Path.Combine(GetDataAbsolutePath(path), DataVersionFileName);
        }

        /// <summary>
        /// A fromPath with no extension is treated as a folder and given a trailing separator, so
        /// the result has no leading one: from C:\root to C:\root\App\a.dll gives App\a.dll. A
        /// toPath outside fromPath throws FormatException carrying toPath.
        /// </summary>
        public static string GetRelativePath(string fromPath, string toPath)
        {
            if (Path.HasExtension(fromPath) == false)
            {
                if (fromPath.EndsWith("" + Path.DirectorySeparatorChar) == false)
                {
                    fromPath += Path.DirectorySeparatorChar;
                }
            }

            fromPath = Path.GetFullPath(fromPath);
            toPath = Path.GetFullPath(toPath);

            if (toPath.StartsWith(fromPath))
            {
                return toPath.Substring(fromPath.Length);
            }
            else
            {
                throw new FormatException(toPath);
            }
        }

        /// <summary>
        /// Joins the parts with slashes and turns platform separators into slashes, so vendor and
        /// App\a.dll on Windows give vendor/App/a.dll.
        /// </summary>
        public static string GetObjectKey(params object[] parameters)
        {
            return string.Join(SLASH, parameters).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// Adds .manifest, so vendor and ManifestType.File give vendor/File.manifest.
        /// </summary>
        public static string GetManifestKey(params object[] parameters)
        {
            return GetObjectKey(parameters) + MANIFEST_FILE_EXTENSION;
        }
    }
}
