/*
 * Button subclass whose only change is a default style looked up by its own type in the theme
 * resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Controls
{
    public class CommandToolBarButton : Button
    {
        static CommandToolBarButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommandToolBarButton), new FrameworkPropertyMetadata(typeof(CommandToolBarButton)));
        }
    }
}
