/*
 * Same as ModelStatusToolTip, except that WPF looks up a default style keyed to this type.
 */
using System.Windows;

namespace IOGuide2.View.Controls
{
    public class NAStatusToolTip : ModelStatusToolTip
    {
        static NAStatusToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NAStatusToolTip), new FrameworkPropertyMetadata(typeof(NAStatusToolTip)));
        }
    }
}
