using Common.SolmetorParam;
using System.Collections;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// DeviceID, ModelName, Series, 호환가능 버전, 최신버전, 과거버전의 정보
    /// </summary>
    public interface IRepositoryValue
    {
        ushort DeviceID { get; }
        string ModelName { get; }
        ISeries Series { get; }
        NASeriesCategory NASeriesCategory { get; }
        CompatibleVersionEnumSet FirmwareVersionEnumSet { get; }
        Revision LatestVersion { get; }
        IList OldVersions { get; }

        void Build();
    }
}
