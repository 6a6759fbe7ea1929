/*
 * Model status tooltip that differs from its base only by using its own type-keyed default style.
 */
using System.Windows;

namespace IOGuide2.View.Controls
{
    public class IOStatusToolTip : ModelStatusToolTip
    {
        static IOStatusToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IOStatusToolTip), new FrameworkPropertyMetadata(typeof(IOStatusToolTip)));
        }
    }
}
