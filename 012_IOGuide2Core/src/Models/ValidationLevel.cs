namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 유효성 검사 메시지 수준
    /// </summary>
    public enum ValidationLevel
    {
        Valid = 0,
        Warning = 1,
        Error = 2
    }
}
