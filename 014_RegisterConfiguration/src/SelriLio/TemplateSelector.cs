/*
 * Chooses how each register entry is displayed: an enumerated entry always gets the list template,
 * whatever its representation; any other entry gets the hex or the plain template according to its
 * representation, and all three templates are set as properties.
 */
using System;
using System.Windows.Controls;

namespace SelriLio
{
    public class TemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate EnumDataTemplate { get; set; }
        public System.Windows.DataTemplate DataHexTemplate { get; set; }
        public System.Windows.DataTemplate DataPureTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var data = item as Register_Configuration.IOData;

            if (data.DataType == DataType.Enum)
                return EnumDataTemplate;
            else if (data.Representation == Representation.HEX)
                return DataHexTemplate;
            else
                return DataPureTemplate;
        }
    }
}
