/*
 * Joins the error contents of a WPF validation error collection into one string, one error per
 * line.
 */
using Common.Controls.ValueConverters;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace BootpServer.ValueConverters
{
	internal class ValidationErrorsConverter : ValueConverterMarkupExtension<ValidationErrorsConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is ReadOnlyObservableCollection<ValidationError> errors && errors.Any())
			{
				return string.Join(Environment.NewLine, errors.Select(e => e.ErrorContent));
			}

			// Null is returned when the input is not such a collection or is empty, so no text is
			// shown.
			return null;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new InvalidOperationException();
	}
}
