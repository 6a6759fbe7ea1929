/*
 * Gives menu items that are RecentFile objects their own style and every other item, including
 * null, the DefaultStyle.
 */
using IOGuide2.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace IOGuide2.View.Selectors
{
    public class MenuItemStyleSelector : StyleSelector
    {
        public Style RecentFileStyle { get; set; }
        public Style DefaultStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is RecentFile)
                return RecentFileStyle;

            return DefaultStyle;
        }
    }
}
