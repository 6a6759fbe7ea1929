namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 개발자용 Tool Maanger 서비스에서 사용하는 Message Code
    /// </summary>
    public enum ToolServiceCode : uint
    {
        //Error
        LoadFailed = (uint)MessageLevel.Error | 0x0000U,
        ExecuteFailed = (uint)MessageLevel.Error | 0x0001U
    }
}
