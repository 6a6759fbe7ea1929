namespace IOGuide2.Core.Models
{
    /// <summary>
    /// AutoScan & AutoApply Service 에서 사용하는 Message Code
    /// </summary>
    public enum AutoScanCode : uint
    {
        //Infomation
        ScanStarted = (uint)MessageLevel.Info | 0x0000U,
        ScanCompleted = (uint)MessageLevel.Info | 0x0001U,
        ApplyCompleted = (uint)MessageLevel.Info | 0x0002U,

        //Warning
        ScanCanceled = (uint)MessageLevel.Warning | 0x0000U,
        ScanFailed = (uint)MessageLevel.Warning | 0x0001U,

        //Error
        ApplyFailed = (uint)MessageLevel.Error | 0x0000U,
        CopyConfigurationFailed = (uint)MessageLevel.Error | 0x0001U,
    }
}
