/*
 * Lets a multi-value converter be written directly in XAML as a markup extension. Each derived
 * type T is created lazily on first use, and that one instance is returned for every use.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Common.Controls.ValueConverters
{
    public abstract class MultiValueConverterMarkupExtension<T> : MarkupExtension, IMultiValueConverter
        where T : class, new()
    {
        /// <summary>
        /// The field is static per closed generic type, so each T gets its own instance, and by
        /// default Lazy creates it only once across threads.
        /// </summary>
        private static readonly Lazy<T> converter = new Lazy<T>(() => new T());

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        public abstract object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter.Value;
        }
    }
}
