/*
 * Application-wide message codes. Each value ORs MessageLevel bits into the top of the uint with
 * an index in the low bits. The index restarts at 0 within each level, so the level can be
 * recovered by masking.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 응용프로그램 전체에서 공유하는 Message Code
    /// </summary>
    public enum AppCode : uint
    {
        //Infomation
        Loaded = (uint)MessageLevel.Info | 0x0000U,

        //Warning
        DataVersionLoadFailed = (uint)MessageLevel.Warning | 0x0000U,
        LogFileCleanupFailed = (uint)MessageLevel.Warning | 0x0001U,
        WebView2NotInstalled = (uint)MessageLevel.Warning | 0x0002U,

        //Error
        SettingsLoadFailed = (uint)MessageLevel.Error | 0x0000U,
        /// <summary>
        /// Error | 1 gives 0x80000001.
        /// </summary>
        SettingsSaveFailed = (uint)MessageLevel.Error | 0x0001U,
        EmptyName = (uint)MessageLevel.Error | 0x0002U,
        InvalidName = (uint)MessageLevel.Error | 0x0003U,
        FileNotFound = (uint)MessageLevel.Error | 0x0004U,
        ExecuteFailed = (uint)MessageLevel.Error | 0x0005U,
        OpenFolderFailed = (uint)MessageLevel.Error | 0x0006U,
        UnhandledError = (uint)MessageLevel.Error | 0x0007U,
    }
}
