/*
 * Contract for services that have a parameterless Load method.
 */
namespace IOGuide2.Core.Services
{
    public interface ILoadableService
    {
        void Load();
    }
}
