/*
 * Abstract base that passes a string name and project TotalValue to ComparisonItem, then derives
 * its online code from the inherited ComparisonResult.
 */
namespace IOGuide2.Core.Models
{
    public abstract class IOSizeComparisonItem : ComparisonItem<string, TotalValue>
    {
        public IOSizeComparisonItem(string name, TotalValue projectValue) : base(name, projectValue)
        {
        }

        /// <summary>
        /// Any ComparisonResult other than Match yields ConfigurationMismatch.
        /// </summary>
        public override OnlineComparisonCode OnlineComparisonCode => ComparisonResult == ComparisonResult.Match ? OnlineComparisonCode.Matched : OnlineComparisonCode.ConfigurationMismatch;
    }
}
