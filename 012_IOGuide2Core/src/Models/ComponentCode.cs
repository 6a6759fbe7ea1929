namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 응용프로그램 전체에서 공유하는 Message Code
    /// </summary>
    public enum ComponentCode : uint
    {
        //Information
        Execute = (uint)MessageLevel.Info | 0x0000U,

        //Error
        ExecuteFailed = (uint)MessageLevel.Error | 0x0000U,
        InitializeFailed = (uint)MessageLevel.Error | 0x0001U,
    }
}
