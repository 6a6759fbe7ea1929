/*
 * Holds every firmware revision of one module model, keyed and sorted by revision, together with
 * the series that model belongs to. The constructor takes the device ID and model name from the
 * first module and files that module through AddVersion. Later revisions go through the same
 * checks, which reject a different model name, a different series instance or a revision already
 * present. Build then derives the list of older revisions and one compatibility pair per revision
 * from the sorted keys. It must run again after new versions are added, because those results are
 * not kept current.
 */
using GalaSoft.MvvmLight;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models {
    public abstract class RepositoryValue<TModule, TSeries> : ObservableObject, IRepositoryValue
        where TModule : class, ISolmetorModule where TSeries : class, ISeries {

        ISeries IRepositoryValue.Series => Series;

        IList IRepositoryValue.OldVersions => OldVersions;

        void IRepositoryValue.Build() => Build();

        public abstract NASeriesCategory NASeriesCategory { get; }

        public ushort DeviceID { get; }

        public string ModelName { get; }

        public TSeries Series { get; }

        public SortedDictionary<Revision, TModule> FirmwareVersions { get; }

        public List<TModule> OldVersions { get; private set; }

        public CompatibleVersionEnumSet FirmwareVersionEnumSet { get; private set; }

        /// <summary>
        /// This is the highest revision, since the keys are sorted ascending; the constructor
        /// always adds one version, so the dictionary is never empty here.
        /// </summary>
        public Revision LatestVersion => FirmwareVersions.Keys.Last();

        public RepositoryValue(TModule module, TSeries series) {
            DeviceID = module.DeviceID;
            ModelName = module.ModelName;
            Series = series ?? throw new ArgumentNullException(nameof(series));
            FirmwareVersions = new SortedDictionary<Revision, TModule>();
            AddVersion(module, series);
        }

        public void AddVersion(TModule module, TSeries series) {
            try {
                if (ModelName != module.ModelName)                  throw new SolmetorException(ProductServiceCode.ModelNameMismatch, module.ModelName);
                // With TSeries constrained only to a class, != compares references, so an equal
                // but separate series object is rejected.
                if (Series != series)                               throw new SolmetorException(ProductServiceCode.SeriesMismatch, module.ModelName);
                if (FirmwareVersions.ContainsKey(module.FirmwareVersion)) throw new SolmetorException(ProductServiceCode.VersionDuplicated, module.ModelName);
                FirmwareVersions.Add(module.FirmwareVersion, module);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Returns a pair built from neighbouring revisions: the revision's own raw value and one
        /// below the next revision's raw value, with null at the oldest and newest ends. With
        /// revisions 0x0100, 0x0105 and 0x0200, the first gives (null, 0x0104), the middle gives
        /// (0x0105, 0x01FF) and the last gives (0x0200, null). A lone revision gives (null, null).
        /// </summary>
        private CompatibleRevision GetCompatibleVersion(Revision firmwareVersion) {
            var currentVersions = FirmwareVersions.Keys.ToList();
            if (FirmwareVersions.Count() == 1) {
                return new CompatibleRevision(null, null);
            } else {
                if (firmwareVersion == currentVersions.Last()) {
                    return new CompatibleRevision(firmwareVersion.RawRevision, null);
                } else {
                    var nextVersion = (ushort)(currentVersions.GetNextItem(firmwareVersion).RawRevision - 1);
                    if (firmwareVersion == currentVersions.First()) {
                        return new CompatibleRevision(null, nextVersion);
                    } else {
                        return new CompatibleRevision(firmwareVersion.RawRevision, nextVersion);
                    }
                }
            }
        }

        internal void Build() {
            OldVersions = new List<TModule>();
            // Reverse walks the sorted entries from newest down, so OldVersions lists the newest
            // older revision first and leaves out the latest.
            foreach (var firmwareVersion in FirmwareVersions.Reverse()) {
                if (firmwareVersion.Key != LatestVersion) {
                    OldVersions.Add(firmwareVersion.Value);
                }
            }

            FirmwareVersionEnumSet = new CompatibleVersionEnumSet();
            // Each revision gets its pair from GetCompatibleVersion, in ascending order.
            foreach (var firmwareVersion in FirmwareVersions.Keys.ToList()) {
                FirmwareVersionEnumSet.Add(firmwareVersion, GetCompatibleVersion(firmwareVersion));
            }
        }

        public override string ToString() {
            return ModelName;
        }
    }
}
