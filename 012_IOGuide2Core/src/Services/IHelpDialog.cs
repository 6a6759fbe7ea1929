namespace IOGuide2.Core.Services
{
    /// <summary>
    /// Help 제공을 위한 다이얼로그 interface
    /// </summary>
    public interface IHelpDialog : IDialog
    {
        string ManualBookmark { get; }
    }
}
