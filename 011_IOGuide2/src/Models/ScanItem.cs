/*
 * Represents one scanned device with the repository entry matched to it. It picks the compatible
 * firmware version entry for the detected revision and tells whether that revision fits. The entry
 * is set in the constructor and may be replaced later, and each change refreshes the dependent
 * properties.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    public abstract class ScanItem<TRepositoryValue> : ObservableObject, IScanItem
        where TRepositoryValue : class, IRepositoryValue
    {
        IRepositoryValue IScanItem.RepositoryValue => RepositoryValue;
        public string Name { get; protected set; }
        public ushort DeviceID { get; }
        public ushort DetectedRevision { get; }
        public TRepositoryValue RepositoryValue { get; }
        public CompatibleVersionEnumSet VersionEnumSet { get; }
        private CompatibleVersionEnumEntry _versionEnumEntry;
        public CompatibleVersionEnumEntry VersionEnumEntry
        {
            get { return _versionEnumEntry; }
            // FirmwareVersion and IsCompatible are re-announced only on a real change, since both
            // are computed from this entry.
            set { if (Set(ref _versionEnumEntry, value)) { RaisePropertyChanged(nameof(FirmwareVersion)); 
                    RaisePropertyChanged(nameof(IsCompatible)); } }
        }
        private bool _isSelected = true;
        public virtual bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }

        public Revision FirmwareVersion => VersionEnumEntry?.Key;
        /// <summary>
        /// False when there is no entry, no compatible revision or no match.
        /// </summary>
        public bool IsCompatible => VersionEnumEntry?.CompatibleRevision?.IsCompatible(DetectedRevision) ?? false;
        public ScanItem(ushort deviceID, ushort detectedRevision, TRepositoryValue repositoryValue)
        {
            DeviceID = deviceID;
            DetectedRevision = detectedRevision;
            RepositoryValue = repositoryValue;
            // Without a repository value, the version set and entry stay null, so the item counts
            // as incompatible.
            if (repositoryValue != null)
            {
                VersionEnumSet = repositoryValue.FirmwareVersionEnumSet;
                VersionEnumEntry = VersionEnumSet?.GetCompatibleEnumEntry(detectedRevision);
            }
        }
    }

    public class IOScanItem : ScanItem<IORepositoryValue>
    {
        public IOScanItem(ushort deviceID, ushort detectedRevision, IORepositoryValue repositoryValue) : base(deviceID, detectedRevision , repositoryValue)
        {
            // Falls back to a localized unknown-IO name when the device has no repository entry.
            Name = RepositoryValue?.ModelName ?? LanguageManager.This.UI["Model.UnknownIO"];
        }
    }
}
