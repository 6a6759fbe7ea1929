/*
 * Styles dockable panes by view model role: document view models get DocumentStyle and tool view
 * models get ToolStyle. The document test comes first, so a view model implementing both is a
 * document. Anything else gets null from the base selector.
 */
using IOGuide2.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Selectors
{
    internal class ViewStyleSelector : StyleSelector
    {
        public Style DocumentStyle { get; set; }
        public Style ToolStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is IDocumentViewModel)
                return DocumentStyle;

            if (item is IToolViewModel)
                return ToolStyle;

            return base.SelectStyle(item, container);
        }
    }
}
