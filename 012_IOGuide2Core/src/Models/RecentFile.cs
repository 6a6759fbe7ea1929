/*
 * Stores one entry of a recent-files list for a menu. Only FilePath is serialized. Index and the
 * derived display text are runtime-only, and setting Index also raises change notification for
 * Header.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.IO;
using System.Linq;

namespace IOGuide2.Core.Models
{
    [JsonObject(IsReference = false)]
    public class RecentFile : ObservableObject
    {
        #region â— Fields â—

        private int _index;
        #endregion

        #region â— Properties â—

        [JsonIgnore]
        public int Index
        {
            get => _index;
            internal set
            {
                // Header depends on Index, so it is only notified when the value really changes.
                if (Set(ref _index, value))
                {
                    RaisePropertyChanged(nameof(Header));
                }
            }
        }
        [JsonIgnore]
        public string Header
        {
            get
            {
                return $"{Index} {TrimmedPath}";
            }
        }
        [JsonIgnore]
        public string TrimmedPath => GetTrimmedPath(FilePath).Replace("_", "__");
        public string FilePath { get; }
        #endregion

        #region â— Constructors â—

        public RecentFile(string filePath)
        {
            FilePath = filePath;
        }
        #endregion

        #region â— Methods â—
        /// <summary>
        /// Splits on the platform separator. With more than four parts, it keeps the first two and
        /// last two parts around "...", always joined with backslashes. Example: "C:\a\b\c\d.prj"
        /// has five parts and becomes "C:\a\...\c\d.prj". Paths with four parts or fewer, and null
        /// or empty paths, are returned unchanged.
        /// </summary>
        private static string GetTrimmedPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    string[] pathWords = path.Split(Path.DirectorySeparatorChar);
                    if (pathWords.Length > 4)
                    {
                        return pathWords[0] + "\\" + pathWords[1] + "\\...\\" + pathWords[pathWords.Length - 2] + "\\" + pathWords.Last();
                    }
                }
                catch { }
            }
            return path;
        }
        #endregion
    }
}
