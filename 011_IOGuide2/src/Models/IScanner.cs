using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    /// <summary>
    /// One scanner of a scan interface: a network card address or a serial port.
    /// </summary>
    public interface IScanner
    {
        string Name { get; }

        List<NAScanItem> ScannedNAList { get; }

        Task ScanAsync(ScanInterfaceProgress progress, CancellationToken cancelToken);
    }
}
