using IOGuide2.AutoUpdater.Common.Model;
using System.Threading.Tasks;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// 프로그램 자동 업데이트 서비스와 연동을 위한 Service interface
    /// </summary>
    public interface IAutoUpdateService : ILoadableService
    {
        void AutoUpdate(VersionManifest versionManifest);

        /// <summary>
        /// 프로그램 업데이트가 가능한지 여부를 확인 한다.
        /// </summary>
        /// <param name="versionManifest"></param>
        /// <returns></returns>
        bool IsUpdateAvailable(VersionManifest versionManifest);

        /// <summary>
        /// 서버로 부터 최신 버전 정보를 검색한다.
        /// </summary>
        /// <returns></returns>
        Task<VersionManifest> RetrieveVersionAsync();

        /// <summary>
        /// 서버로 부터 릴리즈 노트를 검색한다.
        /// </summary>
        /// <returns></returns>
        Task<ReleaseNoteManifest> RetrieveReleaseNoteManifestAsync();
    }
}
