/*
 * Inherits the Model property unchanged and only redirects the default style key to its own type.
 */
using System.Windows;

namespace IOGuide2.View.Controls
{
    public class ProjectStatusToolTip : ModelStatusToolTip
    {
        static ProjectStatusToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectStatusToolTip), new FrameworkPropertyMetadata(typeof(ProjectStatusToolTip)));
        }
    }
}
