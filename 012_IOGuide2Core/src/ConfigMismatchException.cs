/*
 * Exception that carries the NAComparisonItem whose configuration did not match, reported under
 * the ConfigurationMismatch code with the model's display name as its message argument.
 */
using IOGuide2.Core.Utilities;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class ConfigMismatchException : SolmetorException
    {
        public NAComparisonItem NAComparisonItem { get; }
        public ConfigMismatchException(NAComparisonItem naComparisonItem) : base(OnlineComparisonCode.ConfigurationMismatch, naComparisonItem.Model.DisplayName)
        {
            NAComparisonItem = naComparisonItem ?? throw new ArgumentNullException(nameof(naComparisonItem));
        }

    }
}
