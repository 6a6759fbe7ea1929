/*
 * Describes the range of device revisions a module can connect to, as an optional lower and upper
 * bound. IsCompatible tests a revision against that range. Description and ToString turn the same
 * range into text through RevisionUtility. A missing bound is treated differently by the two
 * paths: the test reads a missing minimum as 0, while the text shows DEFAULT_REVISION as the lower
 * limit.
 */
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models
{
    public class CompatibleRevision
    {
        #region â— Constants â—

        /// <summary>
        /// Used only for display: it is the lower limit shown when MinRevision is null. It is never
        /// used in the compatibility test.
        /// </summary>
        public const ushort DEFAULT_REVISION = 0x100;
        #endregion

        #region â— Properties â—

        /// <summary>
        /// Represents the minimum revision number the module can connect to. 
        /// If null, it signifies that the module can connect to revisions lower than <see cref="DEFAULT_REVISION"/>.
        /// </summary>
        public ushort? MinRevision { get; }
        /// <summary>
        /// Represents the maximum revision number the module can connect to.
        /// </summary>
        public ushort? MaxRevision { get; }
        public string Description => GetDescription();
        #endregion

        #region â— Constructors â—

        public CompatibleRevision(ushort? minRevision, ushort? maxRevision)
        {
            this.MinRevision = minRevision;
            this.MaxRevision = maxRevision;
        }
        #endregion

        #region â— Methods â—

        /// <summary>
        /// Both bounds are inclusive, and a missing bound widens the range to the ushort limit.
        /// Example: min 0x100 and max null gives the range 0x100..0xffff, so 0x0FF fails and 0x200
        /// passes. If both bounds are null, every revision passes.
        /// </summary>
        public bool IsCompatible(ushort revision)
        {
            ushort minRevision = MinRevision ?? 0;
            ushort maxRevision = MaxRevision ?? 0xffff;
            return revision >= minRevision && revision <= maxRevision;
        }

        /// <summary>
        /// Chooses one of four cases by which bounds are present. With no maximum, the text is a
        /// "higher than" form from the lower bound. With a maximum, the text is a range form. In
        /// both forms a missing minimum is replaced by DEFAULT_REVISION.
        /// </summary>
        private string GetDescription()
        {
            if (!MinRevision.HasValue && !MaxRevision.HasValue)
            {
                return RevisionUtility.ToHigherFormattedDescription(DEFAULT_REVISION);
            }
            else if (!MaxRevision.HasValue)
            {
                return RevisionUtility.ToHigherFormattedDescription(MinRevision.Value);
            }
            else if (!MinRevision.HasValue)
            {
                return RevisionUtility.ToRangeFormattedDescription(DEFAULT_REVISION, MaxRevision.Value);
            }
            return RevisionUtility.ToRangeFormattedDescription(MinRevision.Value, MaxRevision.Value);
        }
        /// <summary>
        /// Uses the same four-way case split as GetDescription, but calls the string formatters
        /// instead of the description formatters.
        /// </summary>
        public override string ToString()
        {
            if (!MinRevision.HasValue && !MaxRevision.HasValue)
            {
                return RevisionUtility.ToHigherFormattedString(DEFAULT_REVISION);
            }
            else if (!MaxRevision.HasValue)
            {
                return RevisionUtility.ToHigherFormattedString(MinRevision.Value);
            }
            else if (!MinRevision.HasValue)
            {
                return RevisionUtility.ToRangeFormattedString(DEFAULT_REVISION, MaxRevision.Value);
            }
            return RevisionUtility.ToRangeFormattedString(MinRevision.Value, MaxRevision.Value);
        }
        #endregion
    }
}
