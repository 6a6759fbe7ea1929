/*
 * Integer parameter for a module's I/O power dissipation, shown through
 * IOPowerDissipationStringConverter under a localized name. It is hidden when the value is zero or
 * negative.
 */
using System;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Converters;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core.Models
{
    public class IOPowerDissipationProperty : Common.SolmetorParam.IntSpecParam
    {
        public IOPowerDissipationProperty(int value) : base(LanguageManager.This?.UI?[
            nameof(UIMessageCode.Model) + "." + nameof(Module) + "." + nameof(UIMessageCode.Property) + "." +
            nameof(Module.IOPowerDissipation) + "." + nameof(UIMessageCode.Name)], value)
        {
            Converter = SingletonConverter<IOPowerDissipationStringConverter, int, string>.This;
            IsVisible = value > 0;
        }
    }
}
