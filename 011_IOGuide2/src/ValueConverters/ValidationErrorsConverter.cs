/*
 * Joins the ErrorContent of each validation error in a bound collection into one newline-separated
 * string; an empty collection or any other value gives null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using IOGuide2.Core.Attributes;

namespace IOGuide2.ValueConverters
{
    internal class ValidationErrorsConverter : ValueConverterMarkupExtension<ValidationErrorsConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ReadOnlyObservableCollection<ValidationError> errors && errors.Any())
            {
                // ErrorContent is an object, so string.Join uses each one's ToString; errors "A"
                // and "B" give "A", a newline, then "B".
                return string.Join(Environment.NewLine, errors.Select(e => e.ErrorContent));
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
