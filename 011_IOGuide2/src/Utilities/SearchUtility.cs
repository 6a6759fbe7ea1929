using System.Linq;
using Common.Controls.TreeGridControl;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;

namespace IOGuide2.Utilities
{
    /// <summary>
    /// Search of the product catalog trees: a module matches by its model name, name or description, a series or
    /// a category by its name or by any module under it.
    /// </summary>
    public static class SearchUtility
    {
        public static bool SearchModule(this ISolmetorModule module, string text, bool caseSensitive)
            => Contains(module.ModelName, text, caseSensitive) || Contains(module.Name, text, caseSensitive) || Contains(module.Description, text, caseSensitive);

        public static bool SearchSeries(this ISeries series, string text, bool caseSensitive)
            => Contains(series.Name, text, caseSensitive) || series.Children.Any(x => x.SearchModule(text, caseSensitive));

        public static bool SearchSeriesCategory(this ISeriesCategory category, string text, bool caseSensitive)
            => Contains(category.Name, text, caseSensitive) || category.SeriesList.Any(x => x.SearchSeries(text, caseSensitive));

        /// <summary>
        /// Filter of the rows of the Add-NA and Add-IO trees.
        /// </summary>
        public static bool SearchAddView(object item, string text, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            return (item is TreeNode node ? node.Tag : item) switch
            {
                ISolmetorModule module => module.SearchModule(text, caseSensitive),
                ISeries series => series.SearchSeries(text, caseSensitive),
                ISeriesCategory category => category.SearchSeriesCategory(text, caseSensitive),
                _ => false,
            };
        }

        private static bool Contains(string source, string text, bool caseSensitive) => source?.Contains(text, caseSensitive) ?? false;
    }
}
