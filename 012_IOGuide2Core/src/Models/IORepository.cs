/*
 * Keeps a catalog of I/O module definitions, grouped into one IORepositoryValue per model, with
 * each value holding that model's firmware revisions. Add files a module under an existing value
 * only when device ID, model name and series category all match. Otherwise it creates a new value,
 * and the set's comparer rejects that value if it clashes with one already stored. Build must run
 * after the last Add so each value can derive its old-version list and compatibility pairs. The
 * lookup methods scan the whole set.
 */
using IOGuide2.Core.Properties;
using System.Collections.Generic;
using System.Linq;
using Common.SolmetorParam;

namespace IOGuide2.Core.Models {
    public class IORepository {

        /// <summary>
        /// Two values count as equal when they share device ID and series category, or when they
        /// share model name, so either clash makes the set reject a new value.
        /// </summary>
        public class IORepositoryValueComparer : EqualityComparer<IORepositoryValue> {
            public override bool Equals(IORepositoryValue x, IORepositoryValue y) {
                if (x.DeviceID == y.DeviceID &&
                    x.NASeriesCategory == y.NASeriesCategory)
                {
                    return true;
                }
                if (x.ModelName == y.ModelName) {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The constant hash puts every value in one bucket, so each Add compares against all
            /// stored values with Equals; the either-of-two-keys equality above has no single field
            /// a hash could follow.
            /// </summary>
            public override int GetHashCode(IORepositoryValue obj) {
                return 0;
            }
        }

        public IORepository() {
            _internalDictionary = new HashSet<IORepositoryValue>(new IORepositoryValueComparer());
        }

        public void Add(SolmetorIO io, IOSeries series) {

            // A match on all three keys means the module is another firmware revision of a known
            // model.
            var repositoryValue = GetByKey(io.DeviceID, io.ModelName, series.NASeriesCategory);
            if (repositoryValue != null) {
                repositoryValue.AddVersion(io, series);
                io.RepositoryValue = repositoryValue;
            } else {
                var newRepositoryValue = new IORepositoryValue(io, series);
                io.RepositoryValue = newRepositoryValue;
                // Reached when only part of the key matched, for example the same model name under
                // a different device ID; the device ID is shown as four hex digits, so 161 appears
                // as 0x00A1.
                if (!_internalDictionary.Add(newRepositoryValue)) throw new SolmetorException(
                    ProductServiceCode.IODuplicated,
                    $"0x{io.DeviceID:X4}",
                    series.NASeriesCategory,
                    io.ModelName
                    );
            }
        }

        public IORepositoryValue GetByKey(ushort deviceID, string modelName, NASeriesCategory naSeriesCategory) {
            // SingleOrDefault returns null when nothing matches and throws if more than one value
            // matches.
            return _internalDictionary.SingleOrDefault(x => x.DeviceID == deviceID && x.ModelName == modelName && x.NASeriesCategory == naSeriesCategory);
        }

        public IORepositoryValue GetByDeviceID(ushort deviceID, NASeriesCategory naSeriesCategory) {
            // The comparer refuses two values with the same device ID and category, so at most one
            // can match.
            return _internalDictionary.SingleOrDefault(x => x.DeviceID == deviceID && x.NASeriesCategory == naSeriesCategory);
        }

        public IORepositoryValue GetByModelName(string modelName) {
            // The comparer refuses two values with the same model name, so at most one can match.
            return _internalDictionary.SingleOrDefault(x => x.ModelName == modelName);
        }

        public IEnumerable<SolmetorIO> GetAllModules() {
            // Flattens every revision of every model; within one model the revisions come out in
            // ascending order because FirmwareVersions is sorted.
            return _internalDictionary.SelectMany(repositoryValue => repositoryValue.FirmwareVersions.Values, (repositoryValue, io) => io);
        }

        /// <summary>
        /// Call after the last Add; each value's OldVersions and FirmwareVersionEnumSet stay null
        /// until then.
        /// </summary>
        public void Build() {
            foreach (var repositoryValue in _internalDictionary) {
                repositoryValue.Build();
            }
        }

        private readonly HashSet<IORepositoryValue> _internalDictionary;
    }
}
