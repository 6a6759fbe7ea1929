/*
 * Base for the scanners of one bus type: it keeps a name and a list of found NA items, which each
 * derived ScanAsync fills in.
 */
using IOGuide2.Core.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public abstract class Scanner<T> : IScanner where T : IModbusCommBus
    {
        public string Name { get; }
        public List<NAScanItem> ScannedNAList { get; }

        public Scanner(string name)
        {
            Name = name;
            ScannedNAList = new List<NAScanItem>();
        }
        public abstract Task ScanAsync(ScanInterfaceProgress progress, CancellationToken cancelToken);
    }
}
