/*
 * A list of conversions. Its Localize passes the converter to each member that implements
 * ILocalizable and skips the rest.
 */
using System.Collections.Generic;
using Common.SolmetorParam.Conversions;
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam.OptionCollections
{
    public class ConversionCollection : List<IConversion>
    {
        public void Localize(ILocalizeConverter converter)
        {
            foreach (var conversion in this)
            {
                (conversion as ILocalizable)?.Localize(converter);
            }
        }
    }
}
