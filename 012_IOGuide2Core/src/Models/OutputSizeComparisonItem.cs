/*
 * Size comparison item for output data, labelled with the localized output size text and holding
 * the project's output total.
 */
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class OutputSizeComparisonItem : IOSizeComparisonItem
    {
        public OutputSizeComparisonItem(TotalValue projectValue)
            : base(SingletonBase<LanguageManager>.This.UI["Common.Text.OutputSize"], projectValue)
        {
        }
    }
}
