/*
 * Maps a validation level to a brush: red for Error, a fixed custom color for Warning and black
 * for every other level. Bindings use Convert, while other code can call GetSolidColorBrush
 * directly and get the same shared brush instances.
 */
using System;
using System.Windows.Media;
using IOGuide2.Core.Attributes;

namespace IOGuide2.ValueConverters
{
    public class ValidationLevelBrushConveter : ValueConverterMarkupExtension<ValidationLevelBrushConveter>
    {
        /// <summary>
        /// Used once, at type initialization, to parse the hex warning color.
        /// </summary>
        private static readonly BrushConverter _converter = new BrushConverter();

        public static readonly SolidColorBrush ErrorBrush = Brushes.Red;

        public static readonly SolidColorBrush DefaultBrush = Brushes.Black;

        /// <summary>
        /// Static initializers run in declaration order, so _converter must stay declared above
        /// this field; otherwise it would still be null when this line runs.
        /// </summary>
        public static readonly SolidColorBrush WarningBrush = (SolidColorBrush)_converter.ConvertFromString("#CC5500");

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Core.Models.ValidationLevel level)
            {
                return GetSolidColorBrush(level);
            }

            // Anything that is not a ValidationLevel gives null instead of a brush.
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }

        public static SolidColorBrush GetSolidColorBrush(Core.Models.ValidationLevel level)
        {
            return level switch
            {
                Core.Models.ValidationLevel.Warning => WarningBrush,
                Core.Models.ValidationLevel.Error => ErrorBrush,
                _ => DefaultBrush,
            };
        }
    }
}
