using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    /// <summary>
    /// A device found by a scan, matched against the product catalog by its device ID.
    /// </summary>
    public interface IScanItem
    {
        IRepositoryValue RepositoryValue { get; }

        string Name { get; }

        ushort DeviceID { get; }

        ushort DetectedRevision { get; }

        Revision FirmwareVersion { get; }

        bool IsCompatible { get; }
    }
}
