/*
 * Enum set of firmware revisions that maps each one to a CompatibleRevision and finds the entry
 * that matches a device revision.
 */
using Common.SolmetorParam.EnumEntries;
using System.Linq;

namespace IOGuide2.Core.Models
{
  public class CompatibleVersionEnumSet : EnumSet<Revision>
  {
    public override string Description
    {
      get
      {
        var text = from x in this
                   select x.Value;

        return string.Join(", ", text);
      }
    }

    public CompatibleVersionEnumEntry GetCompatibleEnumEntry(ushort revision)
    {
      // Scans from the last entry backwards and returns the first one whose CompatibleRevision
      // accepts the revision; the Cast throws if any entry has another type.
      foreach (CompatibleVersionEnumEntry enumEntry in Enumerable.Reverse(this).Cast<CompatibleVersionEnumEntry>())
      {
        if (enumEntry.CompatibleRevision.IsCompatible(revision))
        {
          return enumEntry;
        }
      }

      // When nothing matches, falls back to the last entry, or to null when the set is empty.
      return Enumerable.LastOrDefault(this) as CompatibleVersionEnumEntry;
    }

    public CompatibleRevision GetCompatibleRevision(Revision firmwareVersion)
    {
      return (this[firmwareVersion] as CompatibleVersionEnumEntry)?.CompatibleRevision;
    }

    public bool Add(Revision firmwareVersion, CompatibleRevision compatibleRevision)
    {
      return Entries.Add(new CompatibleVersionEnumEntry(firmwareVersion, compatibleRevision));
    }
  }
}
