/*
 * Enum entry keyed by a firmware Revision whose display text is the ToString of the
 * CompatibleRevision it carries.
 */
using Common.SolmetorParam.EnumEntries;

namespace IOGuide2.Core.Models
{
  public class CompatibleVersionEnumEntry : EnumEntry<Revision>
  {
    public CompatibleRevision CompatibleRevision { get; }

    public CompatibleVersionEnumEntry(Revision key, CompatibleRevision compatibleRevision)
      : base(key, compatibleRevision.ToString())
    {
      CompatibleRevision = compatibleRevision;
    }
  }
}
