/*
 * Places AvalonDock anchorables into panes. Tool view models go into the anchorable pane whose
 * Name equals their PaneName, and document view models go into the first document pane. Returning
 * true tells AvalonDock the insertion is done, while false lets its default placement run.
 * Documents always get default placement, and nothing happens after an insertion.
 */
using System.Linq;

using AvalonDock.Layout;

using IOGuide2.ViewModel.ViewModels;

namespace IOGuide2.Layouts
{
    public class LayoutUpdateStrategy : ILayoutUpdateStrategy
    {
        public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Content aimed at a floating window is left to the default placement.
            if (destinationContainer is not null)
            {
                if (destinationContainer.FindParent<LayoutFloatingWindow>() is not null)
                {
                    return false;
                }
            }

            object lc = anchorableToShow.Content;

            if (lc is IToolViewModel tool)
            {
                var pane = layout
                    .Descendents()
                    .OfType<LayoutAnchorablePane>()
                    .FirstOrDefault(d => d.Name == tool.PaneName);

                // If no pane has that name, control falls through to return false, and AvalonDock
                // places the tool itself.
                if (pane != null)
                {
                    pane.Children.Add(anchorableToShow);
                    return true;
                }
            }
            else if (anchorableToShow.Content is IDocumentViewModel)
            {
                // An anchorable already in a container stays where it is.
                if (anchorableToShow.Parent != null)
                {
                    return false;
                }

                var pane = layout
                    .Descendents()
                    .OfType<LayoutDocumentPane>()
                    .FirstOrDefault();

                if (pane != null)
                {
                    pane.Children.Add(anchorableToShow);
                    return true;
                }
            }

            return false;
        }

        public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
        {
        }

        public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Documents are never placed here, so AvalonDock always decides.
            return false;
        }

        public void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown)
        {
        }
    }
}
