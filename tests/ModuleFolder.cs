using System;
using System.IO;

namespace SelriLio.Tests
{
    /// <summary>
    /// FindFile lists the folder BaseDirectory + "\resource\XML\MODULE", on Linux one folder of that
    /// name, while XmlDocument.Load on Mono reads '\' as '/': a module file is put in both.
    /// </summary>
    internal static class ModuleFolder
    {
        private static readonly string FindDir = AppDomain.CurrentDomain.BaseDirectory + "\\resource\\XML\\MODULE";
        private static readonly string LoadDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "XML", "MODULE");

        public static void Put(string name, string xml)
        {
            Directory.CreateDirectory(FindDir);
            File.WriteAllText(Path.Combine(FindDir, name), xml);
            File.WriteAllText(Path.Combine(LoadDir, name), xml);
        }

        public static void PutShipped(string name)
        {
            Put(name, File.ReadAllText(Path.Combine(LoadDir, name)));
        }
    }
}
