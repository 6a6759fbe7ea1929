/*
 * One-way XAML converter that renders a Version with ToFormattedString; any other value, including
 * null, yields null.
 */
using System;
using System.Globalization;

using IOGuide2.Extensions;

namespace IOGuide2.ValueConverters
{
    internal class ReleaseVersionConverter : ValueConverterMarkupExtension<ReleaseVersionConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Version version)
            {
                return version.ToFormattedString();
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is for display only, so a two-way binding throws when it writes back.
            throw new InvalidOperationException();
        }
    }
}
