/*
 * Message codes for copy and paste, file open and save, auto-tuning, and reading or writing all
 * channels, plus monitoring and channel failures. Each code ORs MessageLevel.Info or Error with a
 * per-level index.
 */
namespace IOGuide2.Core.Models
{
    public enum TempControllerComponentCode : uint
    {
        //Information
        Copied = (uint)MessageLevel.Info | 0x0000U,
        Pasted = (uint)MessageLevel.Info | 0x0001U,
        FileOpened = (uint)MessageLevel.Info | 0x0002U,
        FileSaved = (uint)MessageLevel.Info | 0x0003U,
        AutoTuningCompleted = (uint)MessageLevel.Info | 0x0004U,
        ReadAllChannelsCompleted = (uint)MessageLevel.Info | 0x0005U,
        /// <summary>
        /// Info | 6 gives 0x10000006.
        /// </summary>
        WriteAllChannelsCompleted = (uint)MessageLevel.Info | 0x0006U,

        //Error
        CriticalError = (uint)MessageLevel.Error | 0x0000U,
        FileOpenFailed = (uint)MessageLevel.Error | 0x0001U,
        FileSaveFailed = (uint)MessageLevel.Error | 0x0002U,
        MonitoringAborted = (uint)MessageLevel.Error | 0x0003U,
        AutoTuningAborted = (uint)MessageLevel.Error | 0x0004U,
        ActivateChannelFailed= (uint)MessageLevel.Error | 0x0005U,
        ReadAllChannelsFailed= (uint)MessageLevel.Error | 0x0006U,
        WriteAllChannelsFailed= (uint)MessageLevel.Error | 0x0007U,
        /// <summary>
        /// Error | 8 gives 0x80000008, the highest error index here.
        /// </summary>
        NotSupportedExtension= (uint)MessageLevel.Error | 0x0008U,
    }
}
