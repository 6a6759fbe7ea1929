/*
 * Multi-binding converter that picks, from a bound list of command providers, the provider whose
 * CommParam is the same object as the first bound value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Models;
using Common.SolmetorParam;

namespace IOGuide2.ValueConverters
{
    internal class CommandProvidersMappingConverter : MultiValueConverterMarkupExtension<CommandProvidersMappingConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be the parameter and values[1] the provider list, in that order.
            object value = values[0];

            if (value is ICommParam commParam)
            {
                if (values[1] is IEnumerable<ICommCommandProvider> providers)
                {
                    // Both sides are interface-typed, so == compares references and only the very
                    // same parameter object matches; no match, or a first value that is not a
                    // parameter, gives null.
                    return providers.FirstOrDefault(x => x.CommParam == commParam);
                }
            }

            return null;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
