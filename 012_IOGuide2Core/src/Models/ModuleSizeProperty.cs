/*
 * Parameter holding a module's Dimension under a localized name, shown as text through
 * DimensionConverter.
 */
using System;
using System.Runtime.InteropServices;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class ModuleSizeProperty : SpecParam<Dimension>
    {
        /// <summary>
        /// Byte size is the marshaled size of the Dimension type.
        /// </summary>
        public override int Length => Marshal.SizeOf(typeof(Dimension));

        public ModuleSizeProperty(Dimension moduleSize) : base(
            LanguageManager.This?.UI?[nameof(UIMessageCode.Model) + "." + nameof(Module) + "." +
                                      nameof(UIMessageCode.Property) + "." + nameof(Module.ModuleSize) + "." +
                                      nameof(UIMessageCode.Name)], moduleSize)
        {
            // This check runs only after the base constructor has already received the value.
            if (moduleSize == null) throw new ArgumentNullException(nameof(moduleSize));

            // The converter comes from SingletonConverter's This.
            Converter = SingletonConverter<DimensionConverter, Dimension, string>.This;
        }
    }
}
