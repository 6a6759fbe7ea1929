namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Module Alignment 유형 정의
    /// </summary>
    public enum ModuleAlignment
    {
        Bottom,
        Top
    }
}
