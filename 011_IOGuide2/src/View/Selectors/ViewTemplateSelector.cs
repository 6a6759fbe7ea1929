/*
 * Chooses the content template for a docked pane from the concrete type of its view model, so each
 * kind of pane renders with its own view.
 */
using IOGuide2.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Selectors
{
    internal class ViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HomepageTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate ProcessImageTemplate { get; set; }
        public DataTemplate ParameterTemplate { get; set; }
        public DataTemplate AddressMapTemplate { get; set; }
        public DataTemplate CommentTemplate { get; set; }
        public DataTemplate LogTemplate { get; set; }
        public DataTemplate ModuleExplorerTemplate { get; set; }
        public DataTemplate IoExplorerTemplate { get; set; }
        public DataTemplate ProjectExplorerTemplate { get; set; }

        /// <summary>
        /// The switch tests types top to bottom and returns the first match, so a view model
        /// deriving from two listed types takes the earlier case. A template property left unset
        /// returns null, as does any unlisted view model through the base selector. WPF then falls
        /// back to its usual template lookup for that content.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case ImageViewModel _:
                    return ImageTemplate;
                case HomepageViewModel _:
                    return HomepageTemplate;
                case ProcessImageViewModel _:
                    return ProcessImageTemplate;
                case ParameterViewModel _:
                    return ParameterTemplate;
                case AddressMapViewModel _:
                    return AddressMapTemplate;
                case LogViewModel _:
                    return LogTemplate;
                case ModuleExplorerViewModel _:
                    return ModuleExplorerTemplate;
                case ProjectExplorerViewModel _:
                    return ProjectExplorerTemplate;
                default:
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
