/*
 * Auto-update message codes, built from MessageLevel bits plus a per-level index. AppUpdated and
 * UpdateFailed share index 0, but their level bits keep them distinct.
 */
namespace IOGuide2.Core.Models
{
    /// <summary>
    /// AutoUpdate Service 에서 사용하는 Message Code
    /// </summary>
    public enum AutoUpdateCode : uint
    {
        //Infomation
        AppUpdated = (uint)MessageLevel.Info | 0x0000U,
        DataUpdated = (uint)MessageLevel.Info | 0x0001U,
        LatestVersion = (uint)MessageLevel.Info | 0x0002U,

        //Warning
        UpdateSkipped = (uint)MessageLevel.Warning | 0x0000U,

        //Error
        UpdateFailed = (uint)MessageLevel.Error | 0x0000U,
        VersionRetrieveFailed = (uint)MessageLevel.Error | 0x0001U,
        ReleaseNotesRetrieveFailed = (uint)MessageLevel.Error | 0x0002U,
    }
}
