/*
 * Bundles a culture with two LocalizeConverter lookups, one built from the UI JSON object and one
 * from the message JSON object.
 */
using System;
using System.Globalization;
using IOGuide2.Core.Localizes;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public class Language
    {
        public CultureInfo CultureInfo { get; }

        public LocalizeConverter UI { get; }

        public LocalizeConverter Message { get; }

        public Language(CultureInfo cultureInfo, JObject ui, JObject message)
        {
            // Only the culture is null-checked here; ui and message pass straight to
            // LocalizeConverter.
            CultureInfo = cultureInfo ?? throw new ArgumentNullException(nameof(cultureInfo));
            UI = new LocalizeConverter(ui);
            Message = new LocalizeConverter(message);
        }
    }
}
