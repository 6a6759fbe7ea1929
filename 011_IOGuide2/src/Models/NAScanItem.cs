/*
 * Represents a network adapter found by a scan, together with its communication bus and the I/O
 * modules found under it. Selecting or deselecting the adapter sets the same state on every I/O
 * item in its list at that moment, so choosing an adapter for the result also chooses its modules.
 */
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System.Collections.ObjectModel;

namespace IOGuide2.Models
{
    public class NAScanItem : ScanItem<NARepositoryValue>, INAScanItem
    {
        public IModbusCommBus CommBus { get; private set; }

        public ObservableCollection<IOScanItem> IOList { get; private set; }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                // The new value is copied to each I/O item currently in IOList. Items added later
                // keep their own state.
                foreach (var ioItem in IOList)
                {
                    ioItem.IsSelected = value;
                }
            }
        }

        public NAScanItem(ushort deviceID, ushort detectedRevision, NARepositoryValue repositoryValue, IModbusCommBus commBus) : base(deviceID, detectedRevision, repositoryValue)
        {
            // Without a repository match, the name falls back to the localized unknown network
            // adapter text.
            Name = RepositoryValue?.ModelName ?? SingletonBase<LanguageManager>.This.UI["Model.UnknownNA"];
            CommBus = commBus;
            IOList = new ObservableCollection<IOScanItem>();
        }
    }
}
