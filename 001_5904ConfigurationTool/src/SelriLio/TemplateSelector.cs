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
            var data = item as IOData;

            if (data.DataType == DataType.ADD)
                return IntegratedHexTemplate;
            else if (data.DataType == DataType.Enum)
                return (DataTemplate)PublicVar.MainWindow.FindResource("EnumTemplate");
            else
                return (DataTemplate)PublicVar.MainWindow.FindResource("InputTemplate");
        }
    }

    public class NameTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SpecialNameTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as IOData).DataType == DataType.ADD)
                return SpecialNameTemplate;
            return (DataTemplate)PublicVar.MainWindow.FindResource("NameTemplate");
        }
    }

    public class ValueTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SpecialValueTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as IOData).DataType == DataType.ADD)
                return SpecialValueTemplate;
            return (DataTemplate)PublicVar.MainWindow.FindResource("ValueTemplate");
        }
    }
}
