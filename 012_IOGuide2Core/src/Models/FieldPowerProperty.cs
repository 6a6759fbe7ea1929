/*
 * Parameter that holds a module's FieldPower value under the localized name
 * "Model.IO.Property.FieldPower.Name" and shows it as text through FieldPowerConverter.
 */
using System;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Enumerations;
using IOGuide2.Core.Converters;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    public class FieldPowerProperty : SpecParam<FieldPower>
    {
        /// <summary>
        /// Reports a length of zero bytes.
        /// </summary>
        public override int Length => 0;

        public FieldPowerProperty(FieldPower fieldPower) : base(
            LanguageManager.This.UI[nameof(UIMessageCode.Model) + "." + nameof(IO) + "." +
                                    nameof(UIMessageCode.Property) + "." + nameof(IO.FieldPower) + "." +
                                    nameof(UIMessageCode.Name)], fieldPower)
        {
            // This check runs only after the base constructor has already received the value.
            if (fieldPower == null) throw new ArgumentNullException(nameof(fieldPower));

            // The converter comes from SingletonConverter's This rather than from a new instance
            // per property.
            Converter = SingletonConverter<FieldPowerConverter, FieldPower, string>.This;
        }
    }
}
