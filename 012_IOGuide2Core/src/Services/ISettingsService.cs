/*
 * Loadable holder of the Settings object that can save it and take updated settings.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Services
{
    public interface ISettingsService : ILoadableService
    {
        Settings Settings { get; }

        void Save();

        void Update(Settings settings);
    }
}
