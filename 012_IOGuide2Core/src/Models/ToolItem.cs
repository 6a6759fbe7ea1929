/*
 * Describes an external tool with a JSON-persisted name and path. FullPath resolves relative paths
 * against the tool directory, and the file's associated icon is loaded once in the constructor as
 * a WPF image.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Utilities;
using Newtonsoft.Json;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;

namespace IOGuide2.Core.Models
{
    [JsonObject(IsReference = false)]
    public class ToolItem : ObservableObject
    {
        private string _name;
        private string _toolPath;

        [JsonProperty]
        public string Name
        {
            get { return _name; }
            // Set raises PropertyChanged only when the value changes.
            set { Set(ref _name, value); }
        }

        [JsonProperty]
        public string ToolPath
        {
            get { return _toolPath; }
            set { Set(ref _toolPath, value); }
        }

        [JsonIgnore]
        public string FullPath
        {
            get
            {
                // Relative paths are combined with ToolDirectory and normalized; absolute paths
                // pass through unchanged.
                if (PathUtility.IsCurrentDirRelativePath(ToolPath))
                {
                    return Path.GetFullPath(Path.Combine(PathUtility.ToolDirectory, ToolPath));
                }
                else
                {
                    return ToolPath;
                }
            }
        }

        [JsonIgnore]
        public ImageSource IconSource { get; }

        public ToolItem(string name, string toolPath)
        {
            Name = name;
            ToolPath = toolPath;
            // The icon is computed only here, so later ToolPath changes do not refresh it.
            IconSource = GetIconSource(FullPath);
        }

        private static ImageSource GetIconSource(string path)
        {
            try
            {
                ImageSource icon = null;
                using (var ico = System.Drawing.Icon.ExtractAssociatedIcon(path))
                {
                    // The bitmap is created on the dispatcher thread and must be finished before
                    // the using block disposes the icon handle.
                    DispatcherUtility.Invoke(() =>
                    {
                        icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, new System.Windows.Int32Rect(), System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }, DispatcherPriority.Send);
                }

                return icon;
            }
            catch
            {
                // A missing file or failed conversion leaves the item without an icon.
                return null;
            }
        }
    }
}
