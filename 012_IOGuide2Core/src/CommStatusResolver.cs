/*
 * Mirrors one flag of a shared CommStatus object from the online value of a communication
 * parameter. When that value changes, the resolver searches the online enum entry's conversions
 * for flag conversions and takes the one with the smallest Priority. If that conversion reports
 * Set, the configured flag is set. In every other case, including a missing entry or no flag
 * conversion at all, the flag is reset. Project value changes do nothing.
 */
using System;
using System.Collections.Generic;
using Common.SolmetorParam;
using Common.SolmetorParam.Conversions;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.DependencyResolvers;
using Common.SolmetorParam.Utilities;
using System.Linq;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    /// <summary>
    /// Update the value of Comm. Status. (Project -> Online)
    /// </summary>
    public class CommStatusResolver : DependencyResolver<ICommParam>
    {
        public const string NAME = "CommStatus";

        public CommStatus CommStatus { get; }
        public CommStatusValue CommStatusValue { get; }

        /// <summary>
        /// Create a CommStatusResolver.
        /// </summary>
        /// <param name="commStatus">Comm. Status instance</param>
        /// <param name="commStatusValue">Value to change</param>
        public CommStatusResolver(CommStatus commStatus, CommStatusValue commStatusValue)
        {
            CommStatus = commStatus ?? throw new ArgumentNullException(nameof(commStatus));
            CommStatusValue = commStatusValue;
        }

        public override void OnOnlineValueChanged(ICommParam param)
        {
            FlagConversion conversion = GetFlagConversion(param);
            if (conversion != null)
            {
                if (conversion.Value == FlagValue.Set)
                {
                    CommStatus.SetFlag(CommStatusValue);
                    return;
                }
            }
            // Reached for non-Set values and whenever no flag conversion is found, so the flag is
            // cleared by default.
            CommStatus.ResetFlag(CommStatusValue);
        }

        public override void OnProjectValueChanged(ICommParam param)
        {
        }

        private FlagConversion GetFlagConversion(ICommParam param)
        {
            if (param?.OnlineEnumEntry?.Conversions is IEnumerable<IConversion> conversions)
            {
                // The exact type comparison skips subclasses of FlagConversion, and ascending
                // order means the lowest Priority number wins.
                var flagConversions = conversions.Where(option => option.GetType() == typeof(FlagConversion)).OrderBy(option => option.Priority);
                return flagConversions.FirstOrDefault() as FlagConversion;
            }
            return null;
        }
    }
}
