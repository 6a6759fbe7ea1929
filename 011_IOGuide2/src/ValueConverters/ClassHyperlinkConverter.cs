/*
 * Turns a bound value into the bookmark of the manual hyperlink that the language manager finds
 * for it; a value with no hyperlink gives null.
 */
using System;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;

namespace IOGuide2.ValueConverters
{
    public class ClassHyperlinkConverter : ValueConverterMarkupExtension<ClassHyperlinkConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var attribute = LanguageManager.This.GetManualHyperlink(value);
            if (attribute != null)
            {
                return attribute.Bookmark;
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so any two-way use of this converter throws.
            throw new InvalidOperationException();
        }
    }
}
