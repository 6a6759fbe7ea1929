/*
 * Pairs each CommBusType key with a display string and the IModbusCommBus instance it stands for,
 * so a value picked from the set can be turned back into its bus object through the indexer.
 */
using System.Linq;
using Common.SolmetorParam.EnumEntries;

namespace IOGuide2.Core.Models
{
    public class CommBusEnumSet : EnumSet<CommBusType>
    {
        /// <summary>
        /// SingleOrDefault gives null when no entry has the key and throws if two entries share it;
        /// an entry that is not a CommBusEnumEntry makes the cast throw.
        /// </summary>
        public CommBusEnumEntry this[CommBusType index] =>
            (CommBusEnumEntry)this.SingleOrDefault(x => x.Key.Equals(index));

        public bool Add(CommBusType key, string value, IModbusCommBus commBus)
        {
            return base.Add(new CommBusEnumEntry(key, value, commBus));
        }
    }

    public class CommBusEnumEntry : EnumEntry<CommBusType>
    {
        public IModbusCommBus CommBus { get; set; }

        public CommBusEnumEntry(CommBusType key, string value, IModbusCommBus commBus) : base(key, value)
        {
            CommBus = commBus;
        }
    }
}
