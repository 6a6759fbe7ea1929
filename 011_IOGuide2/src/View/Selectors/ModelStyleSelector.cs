/*
 * Maps each model type shown in the solution tree to its own style: series categories, series,
 * Solution, Project, SolmetorNA, SolmetorIO, and finally any IComponent.
 */
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Selectors
{
    internal class ModelStyleSelector : StyleSelector
    {
        public Style SolutionStyle { get; set; }
        public Style ProjectStyle { get; set; }
        public Style NAStyle { get; set; }
        public Style IOStyle { get; set; }
        public Style NASeriesStyle { get; set; }
        public Style IOSeriesStyle { get; set; }
        public Style NASeriesCategoryStyle { get; set; }
        public Style IOSeriesCategoryStyle { get; set; }
        public Style ComponentStyle { get; set; }

        /// <summary>
        /// The order matters because the first matching type wins. IComponent is tested last, so an
        /// object that is also one of the earlier types gets that type's style. Anything unmatched
        /// goes to the base selector, which returns null, and WPF then keeps its normal style
        /// lookup.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is NASeriesCategory)
                return NASeriesCategoryStyle;

            if (item is IOSeriesCategory)
                return IOSeriesCategoryStyle;

            if (item is NASeries)
                return NASeriesStyle;

            if (item is IOSeries)
                return IOSeriesStyle;

            if (item is Solution)
                return SolutionStyle;

            if (item is Project)
                return ProjectStyle;

            if (item is SolmetorNA)
                return NAStyle;

            if (item is SolmetorIO)
                return IOStyle;

            if (item is IComponent)
                return ComponentStyle;

            return base.SelectStyle(item, container);
        }
    }
}
