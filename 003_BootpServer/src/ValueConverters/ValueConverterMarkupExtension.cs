/*
 * Lets a value converter be written directly in XAML as a markup extension; each converter type is
 * created once and shared by every binding. The messenger (013) has the same class; a program
 * can't reference another program, so this one keeps its own.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace BootpServer.ValueConverters
{
	public abstract class ValueConverterMarkupExtension<T> : MarkupExtension, IValueConverter
		where T : class, new()
	{
		private static readonly Lazy<T> converter = new Lazy<T>(() => new T());

		public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

		public override object ProvideValue(IServiceProvider serviceProvider) => converter.Value;
	}
}
