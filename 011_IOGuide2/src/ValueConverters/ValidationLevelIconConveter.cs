/*
 * Picks an icon for a validation level by resource key: Valid, Error and Warning each map to an
 * icon key looked up in the application's resources. Other levels and non-level values give null.
 */
using System;
using System.Windows;
using IOGuide2.Core.Attributes;

namespace IOGuide2.ValueConverters
{
    public class ValidationLevelIconConveter : ValueConverterMarkupExtension<ValidationLevelIconConveter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Core.Models.ValidationLevel level)
            {
                string resourceKey = level switch
                {
                    Core.Models.ValidationLevel.Valid => "CheckIcon",
                    Core.Models.ValidationLevel.Error => "ErrorIcon",
                    Core.Models.ValidationLevel.Warning => "WarningIcon",
                    _ => null,
                };

                if (resourceKey != null)
                {
                    // TryFindResource returns null rather than throwing when the key is not
                    // defined, so a missing icon shows nothing.
                    return Application.Current.TryFindResource(resourceKey);
                }
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
