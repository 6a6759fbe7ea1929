/*
 * Markup-extension converter that reports whether a bound value's runtime type is the Type given
 * as ConverterParameter, or derives from or implements it.
 */
using System;
using System.Globalization;

namespace IOGuide2.ValueConverters
{
    public class SubClassConverter : ValueConverterMarkupExtension<SubClassConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Returns false when the parameter is not a Type or the value is null.
            if (parameter is Type type && value?.GetType() is Type valueType)
            {
                return type.IsAssignableFrom(valueType);
            }
            return false;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
