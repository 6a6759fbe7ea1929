/*
 * Chooses the cell templates of the parameter list. The ADD row gets the templates MainWindow builds
 * in code after each connect; the other rows get the window's templates: a combo box for Enum rows
 * and a text box for Data rows in the Input column, plain text in the Name and Value columns.
 */
using System.Windows;
using System.Windows.Controls;
using _5904_ConfigurationTool;

namespace SelriLio
{
    public class TemplateSelector : DataTemplateSelector
    {
        public DataTemplate IntegratedHexTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return Select(item, IntegratedHexTemplate, (item as IOData).DataType == DataType.Enum ? "EnumTemplate" : "InputTemplate");
        }

        /// <summary>
        /// The ADD row's template, or else the window's template of that key.
        /// </summary>
        internal static DataTemplate Select(object item, DataTemplate addTemplate, string key)
        {
            if ((item as IOData).DataType == DataType.ADD)
                return addTemplate;
            return (DataTemplate)PublicVar.MainWindow.FindResource(key);
        }
    }

    public class NameTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SpecialNameTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return TemplateSelector.Select(item, SpecialNameTemplate, "NameTemplate");
        }
    }

    public class ValueTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SpecialValueTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return TemplateSelector.Select(item, SpecialValueTemplate, "ValueTemplate");
        }
    }
}
