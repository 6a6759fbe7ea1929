/*
 * Reads release data from two sources. One is the static public properties of the type
 * IOGuide2.AppData in an assembly loaded from a file, read by reflection. The other is a file
 * holding Base64 text of UTF-8 JSON. Both release-note readers run Validate before returning, so
 * callers get at least one note in ascending version order.
 */
using IOGuide2.AutoUpdater.Common.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public static class DataUtility
    {
        public static Version DefaultVersion = new Version(0, 0, 0, 0);

        public static readonly ReleaseNotes DefaultReleaseNotes = new ReleaseNotes
        {
            new ReleaseNote(DefaultVersion, new DateTime(0), string.Empty)
        };

        /// <summary>
        /// The path must be a full path, as Assembly.LoadFile requires.
        /// </summary>
        private static Type GetAppDataType(string path)
        {
            return Assembly.LoadFile(path).GetType("IOGuide2.AppData");
        }

        public static string GetVendorName(string path)
        {
            var propVendor = GetAppDataType(path).GetProperty("Vendor", BindingFlags.Static | BindingFlags.Public);
            if (propVendor != null)
            {
                return (string)propVendor.GetValue(null);
            }
            throw new Exception("Failed to get vendor name.");
        }

        public static string GetHomepageURL(string path)
        {
            var propHomepageURL = GetAppDataType(path).GetProperty("HomepageURL", BindingFlags.Static | BindingFlags.Public);
            if (propHomepageURL != null)
            {
                return (string)propHomepageURL.GetValue(null);
            }
            throw new Exception("Failed to get homepage URL.");
        }

        public static ReleaseNotes GetAppReleaseNotes(string path)
        {
            
            var propReleaseNotes = GetAppDataType(path).GetProperty("ReleaseNotes", BindingFlags.Static | BindingFlags.Public);
            if (propReleaseNotes != null)
            { 
                // The cast throws if the property's value is not a ReleaseNotes.
                var result = (ReleaseNotes)propReleaseNotes.GetValue(null);
                result.Validate();
                return result;
            }
            throw new Exception("Failed to get app release notes.");
        }

        public static ReleaseNotes GetDataReleaseNotes(string path)
        {
            // Reverses the encoding of StreamExtension.ConvertToBase64: Base64 text to bytes, then
            // the bytes as a UTF-8 JSON string.
            var bytes = Convert.FromBase64String(File.ReadAllText(path));
            var result = JsonConvert.DeserializeObject<ReleaseNotes>(Encoding.UTF8.GetString(bytes));
            result.Validate();
            return result;
        }
    }
}
