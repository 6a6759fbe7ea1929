/*
 * Base for one scan interface, holding a display name and a list of scanners that starts empty.
 * ScanAsync is left to subclasses, which receive the progress reporter and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public abstract class ScanInterface : IScanInterface
    {
        public string Name { get; }

        public List<IScanner> Scanners { get; }

        public ScanInterface(string name)
        {
            Name = name;
            Scanners = new List<IScanner>();
        }

        public abstract Task ScanAsync(ScanProgress progress, CancellationToken cancelToken);
    }
}
