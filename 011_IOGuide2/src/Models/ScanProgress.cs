/*
 * Combines progress for several items into one overall value. Each tracked item starts at zero.
 * Every report stores that item's value and raises the average over all items. The two concrete
 * types track the scanners within one interface and the interfaces within a whole scan.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Models
{
    public abstract class ScanProgressBase<TItem> : Progress<float>
    {
        private readonly ConcurrentDictionary<TItem, float> _dictionary;

        public ScanProgressBase(List<TItem> list, System.Action<float> handler) : base(handler)
        {
            // The tracked set is fixed here. A duplicate in list makes ToDictionary throw
            // ArgumentException.
            _dictionary = new ConcurrentDictionary<TItem, float>(list.ToDictionary(x => x, x => 0.0f));
        }

        public void Report(TItem item, float value)
        {
            // Reports for items that are not in the original list are ignored.
            if (_dictionary.ContainsKey(item))
            {
                _dictionary[item] = value;
                var sum = 0.0f;
                foreach (var progress in _dictionary.Values)
                {
                    sum += progress;
                }
                // For example, three items at 0.5, 1.0 and 0 report 0.5. While every item is still
                // at 0, nothing is reported.
                if (sum != 0)
                {
                    OnReport(sum / _dictionary.Count);
                }
            }
        }
    }

    public class ScanInterfaceProgress : ScanProgressBase<IScanner>
    {
        public ScanInterfaceProgress(List<IScanner> list, System.Action<float> handler) : base(list, handler)
        { }
    }

    public class ScanProgress : ScanProgressBase<IScanInterface>
    {
        public ScanProgress(List<IScanInterface> list, System.Action<float> handler) : base(list, handler)
        { }
    }
}
