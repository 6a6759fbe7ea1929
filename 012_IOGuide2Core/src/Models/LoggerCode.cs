namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Logger에서 사용하는 Message Code
    /// </summary>
    public enum LoggerCode : uint
    {
        //Infomation
        ProcessImageLoggingStarted = (uint)MessageLevel.Info | 0x0000U,

        //Error
        ProcessImageLoggingFailed = (uint)MessageLevel.Error | 0x0000U,
    }
}
