/*
 * A WPF value converter that turns a bound SolmetorNA or SolmetorIO into its picture from
 * IImageService, fetched from the service locator on every conversion. Any other value, null
 * included, gives null. It works one way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using CommonServiceLocator;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;

namespace IOGuide2.ValueConverters
{
    /// <summary>
    /// The picture of a network adapter or an I/O module, from the image service.
    /// </summary>
    public class ModuleImageConverter : ValueConverterMarkupExtension<ModuleImageConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var imageService = ServiceLocator.Current.GetInstance<IImageService>();
            return value switch
            {
                SolmetorNA na => imageService.GetNAImage(na),
                SolmetorIO io => imageService.GetIOImage(io),
                _ => null,
            };
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
