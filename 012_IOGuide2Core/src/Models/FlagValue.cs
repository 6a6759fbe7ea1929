namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Work Mode가 Set 되었는지 안되었는지에 대한 상태값 정의
    /// </summary>
    public enum FlagValue
    {
        Set,
        Reset
    }
}
