/*
 * Holds at most one Modbus comm bus per bus type, because the comparer treats two buses as equal
 * whenever their BusType matches, so adding a second bus of a type already present leaves the set
 * unchanged. Get looks a bus up by type. GetCommBusEnumSet builds localized display entries, with
 * a single None entry when the set is empty, and pairs each entry with a JSON deep copy of its bus
 * instead of the stored instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models;

public class CommBusCollection : HashSet<IModbusCommBus>
{
    public CommBusCollection() : base(new CommBusComparer())
    {

    }

    public IModbusCommBus? Get(CommBusType type)
    {
        return this.SingleOrDefault(x => x.BusType == type);
    }

    public CommBusEnumSet GetCommBusEnumSet()
    {
        CommBusEnumSet commBusEnumSet = [];
        if (Count == 0)
        {
            commBusEnumSet.Add(CommBusType.None, GetCommBusTypeText(CommBusType.None), null);
        }
        else
        {
            foreach (var commBus in JsonUtility.DeepCopy(this))
            {
                StringBuilder commBusText = new(GetCommBusText(commBus));
                commBusEnumSet.Add(commBus.BusType, commBusText.ToString(), commBus);
            }
        }

        return commBusEnumSet;
    }

    public static string? GetCommBusText(IModbusCommBus commBus)
    {
        StringBuilder commBusText = new(GetCommBusTypeText(commBus.BusType));

        if (commBus is RTUCommBus rtuCommBus)
        {
            if (rtuCommBus.NodeRange.Length > 1)
            {
                commBusText.Append($" ({rtuCommBus.NodeRange})");
            }
        }
        return commBusText.ToString();
    }

    public static string? GetCommBusTypeText(CommBusType commBusType)
    {
        return LanguageManager.This.UI?[$"Model.CommBusType.{commBusType}"];
    }

    private class CommBusComparer : IEqualityComparer<IModbusCommBus>
    {
        public bool Equals(IModbusCommBus? x, IModbusCommBus? y)
        {
            return x!.BusType == y!.BusType;
        }

        public int GetHashCode(IModbusCommBus obj)
        {
            // A constant hash code puts every bus in one bucket, so set membership is decided by
            // Equals alone, that is, by BusType.
            return 0;
        }
    }
}
