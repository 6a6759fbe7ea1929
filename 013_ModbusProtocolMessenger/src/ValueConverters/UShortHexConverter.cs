/*
 * Formats a 16-bit address as four uppercase hex digits for display and parses edited hex text
 * back into a ushort. A log service taken from the Caliburn.Micro container at construction
 * reports parse failures instead of letting them throw.
 */
using System;
using System.Globalization;
using Caliburn.Micro;
using ModbusProtocolMessenger.Services;

namespace ModbusProtocolMessenger.ValueConverters
{
    internal class UShortHexConverter : ValueConverterMarkupExtension<UShortHexConverter>
    {
        private readonly ILogService _logService;

        public UShortHexConverter()
        {
            _logService = IoC.Get<ILogService>();
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ushort address)
            {
                // X4 zero-pads to four digits, so 10 becomes "000A".
                return $"{address:X4}";
            }

            return default;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is string hexString)
                {
                    // HexNumber does not accept a "0x" prefix, and values above FFFF throw
                    // OverflowException, which the catch below handles.
                    return ushort.Parse(hexString, NumberStyles.HexNumber);
                }
            }
            catch (Exception ex)
            {
                _logService.Error("Invalid Value", ex.Message);
            }

            // Reached on a failed parse or a non-string value; a ushort 0, so that a ushort source takes it.
            return (ushort)0;
        }
    }
}
