/*
 * XAML markup extension that resolves Key through the current language's UI converter when the
 * markup is loaded.
 */
using IOGuide2.Core.Models;
using System;
using System.Windows.Markup;

namespace IOGuide2.Core.MarkupExtensions
{
    public class Localizer : MarkupExtension
    {
        public string Key { get; }

        public Localizer(string key)
        {
            Key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns a fixed string, so later language changes do not update elements that are
            // already loaded.
            return SingletonBase<Managers.LanguageManager>.This.UI?[Key];
        }
    }
}
