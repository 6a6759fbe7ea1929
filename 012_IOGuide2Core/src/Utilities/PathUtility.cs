/*
 * Computes every application path once in the static constructor and exposes them as readonly
 * fields. The paths hang off three roots. One is a WebView2 data folder under the temp path.
 * Another is a machine-wide application-data folder holding logs, projects, saved components, and
 * the layout, settings and external-tools files. The third is a Data folder under the install
 * directory holding localization, tools, icons, images, product lists and specifications.
 * IsCurrentDirRelativePath reports whether a path begins with a dot followed by either directory
 * separator.
 */
using System;
using System.IO;

namespace IOGuide2.Core.Utilities;

public static class PathUtility
{
    /// <summary>
    /// The install directory, stored without a trailing separator.
    /// </summary>
    public static readonly string BaseDirectory;

    public static readonly string WebView2UserDataDirectory;

    public static readonly string ProgramDataDirectory;
    public static readonly string DataDirectory;
    public static readonly string ProjectDirectory;
    public static readonly string ComponentSaveDirectory;
    public static readonly string LogDirectory;
    public static readonly string ProcessImageLogDirectory;
    public static readonly string ToolDirectory;

    public static readonly string IconDirectory;
    public static readonly string NAIconDirectory;
    public static readonly string IOIconDirectory;
    public static readonly string SeriesIconDirectory;
    public static readonly string NAImageDirectory;
    public static readonly string IOImageDirectory;
    public static readonly string ImageDirectory;
    public static readonly string NAProductDirectory;
    public static readonly string IOProductDirectory;
    public static readonly string ProductDirectory;
    public static readonly string NASpecificationDirectory;
    public static readonly string IOSpecificationDirectory;
    public static readonly string LocalizationDirectory;
    public static readonly string SpecificationDirectory;

    public static readonly string ExternalToolsFilePath;
    public static readonly string LayoutFilePath;
    public static readonly string SettingsFilePath;
    public static readonly string NAListFilePath;
    public static readonly string IOListFilePath;
    public static readonly string NASeriesFilePath;
    public static readonly string IOSeriesFilePath;
    public static readonly string HomepageImageFilePath;

    /// <summary>
    /// Assignment order matters: each path is built from a parent assigned earlier, e.g.
    /// LogDirectory from ProgramDataDirectory, and reading a parent before its assignment would
    /// give null.
    /// </summary>
    static PathUtility()
    {
        // TrimEnd drops the trailing separator, e.g. "C:\App\" becomes "C:\App"; Path.Combine adds
        // one back when the child paths are built.
        BaseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        WebView2UserDataDirectory = Path.Combine(Path.GetTempPath(), "WebView2Data");

        // CommonApplicationData is a machine-wide folder, so these paths are the same for every
        // user of the machine.
        ProgramDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evnedor", "IOGuide2");
        LogDirectory = Path.Combine(ProgramDataDirectory, "Log");
        ProcessImageLogDirectory = Path.Combine(LogDirectory, "Process Image");

        ProjectDirectory = Path.Combine(ProgramDataDirectory, "Projects");
        ComponentSaveDirectory = Path.Combine(ProgramDataDirectory, "Components");

        // These three are file paths without an extension, not directories, even though they sit
        // beside directory paths.
        LayoutFilePath = Path.Combine(ProgramDataDirectory, "Layout");
        SettingsFilePath = Path.Combine(ProgramDataDirectory, "Settings");
        ExternalToolsFilePath = Path.Combine(ProgramDataDirectory, "ExternalTools");

        // Data paths are resolved from the install directory, so they do not depend on the
        // process's current working directory.
        DataDirectory = Path.Combine(BaseDirectory, "Data");
        LocalizationDirectory = Path.Combine(DataDirectory, "Localization");
        ToolDirectory = Path.Combine(DataDirectory, "Tools");

        IconDirectory = Path.Combine(DataDirectory, "Icons");
        NAIconDirectory = Path.Combine(IconDirectory, "NA");
        IOIconDirectory = Path.Combine(IconDirectory, "IO");
        SeriesIconDirectory = Path.Combine(IconDirectory, "Series");

        ImageDirectory = Path.Combine(DataDirectory, "Images");
        NAImageDirectory = Path.Combine(ImageDirectory, "NA");
        IOImageDirectory = Path.Combine(ImageDirectory, "IO");
        HomepageImageFilePath = Path.Combine(ImageDirectory, "Homepage.png");

        ProductDirectory = Path.Combine(DataDirectory, "Products");
        NAProductDirectory = Path.Combine(ProductDirectory, "NA");
        IOProductDirectory = Path.Combine(ProductDirectory, "IO");
        NAListFilePath = Path.Combine(ProductDirectory, "NAList.xml");
        IOListFilePath = Path.Combine(ProductDirectory, "IOList.xml");
        NASeriesFilePath = Path.Combine(ProductDirectory, "NASeries.xml");
        IOSeriesFilePath = Path.Combine(ProductDirectory, "IOSeries.xml");

        SpecificationDirectory = Path.Combine(DataDirectory, "Specifications");
        NASpecificationDirectory = Path.Combine(SpecificationDirectory, "NA");
        IOSpecificationDirectory = Path.Combine(SpecificationDirectory, "IO");
    }

    public static bool IsCurrentDirRelativePath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        // Both separators are checked, so on Windows ".\x" and "./x" both count; "../x", "." and
        // "x" do not.
        string currentDirAltPrefix = $".{Path.AltDirectorySeparatorChar}";
        string currentDirPrefix = $".{Path.DirectorySeparatorChar}";

        return path.StartsWith(currentDirPrefix) || path.StartsWith(currentDirAltPrefix);
    }
}
