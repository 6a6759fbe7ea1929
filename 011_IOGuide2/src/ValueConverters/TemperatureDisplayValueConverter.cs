/*
 * Formats a temperature reading for display from two bound values, the display text and a
 * sensor-valid flag. An open or over-range reading becomes a short marker, and an invalid sensor
 * always shows a dash.
 */
using System;

namespace IOGuide2.ValueConverters
{
    public class TemperatureDisplayValueConverter :
        MultiValueConverterMarkupExtension<TemperatureDisplayValueConverter>
    {
        public const string OPEN = "-OPEN-";

        public const string EMPTY = "-";

        public override object Convert(
            object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value of the wrong type in either slot, or an invalid sensor, falls through to
            // EMPTY.
            if ((values[0] is string displayValue) && (values[1] is bool isValidSensor))
            {
                if (isValidSensor)
                {
                    // Only this exact text is replaced; any other reading passes through
                    // unchanged.
                    if(displayValue == "[OPEN or OVER-RANGED]")
                    {
                        return OPEN;
                    }
                    else
                    {
                        return displayValue;
                    }
                }
            }
            return EMPTY;
        }

        public override object[] ConvertBack(
            object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
