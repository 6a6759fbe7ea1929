namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Application 초기화 시 iLoadableManager를 사용하는 Class
    /// </summary>
    public interface ILoadableManager
    {
        void Load();
    }
}
