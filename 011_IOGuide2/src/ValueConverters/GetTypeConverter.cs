/*
 * Markup-extension value converter that turns a bound value into its runtime Type, or null for
 * null input; ConvertBack throws.
 */
using System;
using System.Globalization;

namespace IOGuide2.ValueConverters
{
    public class GetTypeConverter : ValueConverterMarkupExtension<GetTypeConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value?.GetType();
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
