/*
 * Lets a single-value converter be written directly in XAML as a markup extension. Each derived
 * type T is created lazily on first use, and that one instance is shared by every binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Common.Controls.ValueConverters
{
    public abstract class ValueConverterMarkupExtension<T> : MarkupExtension, IValueConverter
        where T : class, new()
    {
        /// <summary>
        /// Static per closed generic type, so each converter type gets one instance, and by default
        /// Lazy builds it only once across threads.
        /// </summary>
        private static readonly Lazy<T> converter = new Lazy<T>(() => new T());

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter.Value;
        }
    }
}
