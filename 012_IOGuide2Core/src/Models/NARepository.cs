/*
 * Indexes SolmetorNA modules by device ID and model name, grouping the firmware versions of one
 * module under a single NARepositoryValue. Add either merges into the entry matching both keys or
 * creates a new one, and the custom comparer rejects a new entry that shares only one key. Build
 * then builds each entry in turn.
 */
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
    public class NARepository
    {
        private readonly HashSet<NARepositoryValue> _internalDictionary;

        public NARepository()
        {
            _internalDictionary = new HashSet<NARepositoryValue>(new NARepositoryValueComparer());
        }

        public void Add(SolmetorNA na, NASeries series)
        {
            var existing = GetByKey(na.DeviceID, na.ModelName);
            if (existing != null)
            {
                existing.AddVersion(na, series);
                // Each module gets a back-reference to the shared entry that holds all its
                // versions.
                na.RepositoryValue = existing;
            }
            else
            {
                var value = new NARepositoryValue(na, series);
                na.RepositoryValue = value;
                // Reached when another entry has the same DeviceID or ModelName but not both; the
                // ID appears zero-padded, so 18 shows as 0x0012.
                if (!_internalDictionary.Add(value))
                    throw new SolmetorException(ProductServiceCode.NADuplicated, string.Format("0x{0:X4}", na.DeviceID), na.ModelName);
            }
        }

        public NARepositoryValue GetByKey(ushort deviceID, string modelName)
        {
            // SingleOrDefault throws on several matches; the comparer keeps both DeviceID and
            // ModelName unique across entries.
            return _internalDictionary.SingleOrDefault(x => x.DeviceID == deviceID && x.ModelName == modelName);
        }

        public NARepositoryValue GetByDeviceID(ushort deviceID)
        {
            return _internalDictionary.SingleOrDefault(x => x.DeviceID == deviceID);
        }

        public NARepositoryValue GetByModelName(string modelName)
        {
            return _internalDictionary.SingleOrDefault(x => x.ModelName == modelName);
        }

        public IEnumerable<SolmetorNA> GetAllModules()
        {
            return _internalDictionary.SelectMany(repositoryValue => repositoryValue.FirmwareVersions.Values,
                                                  (repositoryValue, na) => na);
        }

        public void Build()
        {
            foreach (NARepositoryValue item in _internalDictionary)
            {
                item.Build();
            }
        }

        public class NARepositoryValueComparer : EqualityComparer<NARepositoryValue>
        {
            public override bool Equals(NARepositoryValue x, NARepositoryValue y)
            {
                // A match on either key counts as equal. The constant hash puts every entry in one
                // bucket, so this check runs against all of them.
                return x.DeviceID == y.DeviceID || x.ModelName == y.ModelName;
            }

            public override int GetHashCode(NARepositoryValue obj)
            {
                return 0;
            }
        }
    }

    public class NARepositoryValue : RepositoryValue<SolmetorNA, NASeries>
    {
        public override NASeriesCategory? NASeriesCategory => Series?.Category;

        public NARepositoryValue(SolmetorNA na, NASeries series) : base(na, series) { }
    }
}
