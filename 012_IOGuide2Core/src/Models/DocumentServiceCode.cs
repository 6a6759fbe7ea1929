namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 문서화 Service 에서 사용하는 Message Code
    /// </summary>
    public enum DocumentServiceCode : uint
    {
        //Infomation
        Created = (uint)MessageLevel.Info | 0x0000U,

        //Error
        CreateFailed = (uint)MessageLevel.Error | 0x0000U,
        ExcelNotInstalled = (uint)MessageLevel.Error | 0x0001U,
    }
}
