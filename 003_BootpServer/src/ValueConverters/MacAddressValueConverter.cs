/*
 * Formats a hardware address byte array for display as colon-separated uppercase hex, and only
 * converts one way.
 */
using Common.Controls.ValueConverters;
using System;
using System.Globalization;
using System.Linq;

namespace BootpServer.ValueConverters
{
	public class MacAddressValueConverter : ValueConverterMarkupExtension<MacAddressValueConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (value is byte[] data)
				{
					// Only the first six octets are used, so bytes 0x0A,0xFF,0x01 become
					// "0A:FF:01" and longer arrays are cut off.
					var macStringArray = from octet in data.Take(6) select octet.ToString("X2");
					return string.Join(":", macStringArray);
				}
			}
			catch
			{
				// ignored
			}

			// Anything other than a byte array, or any failure while formatting, shows "-".
			return "-";
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new InvalidOperationException();
	}
}
