namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Primary Power Usage Setting 정의
    /// </summary>
    public enum PrimaryPowerSetting
    {
        Reset,
        Set,
        Invalid
    }
}
