/*
 * Turns a FieldPower value into localized display text. A positive voltage prints as the number
 * followed by "Vdc", e.g. "24Vdc". The localized nominal note is added only at exactly 24, and the
 * voltage range is appended when one is set. A zero or negative voltage shows the localized
 * not-used text instead.
 */
using System.Text;
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    public class FieldPowerConverter : SingletonConverter<FieldPowerConverter, FieldPower, string>
    {
        static readonly string s_unit = "Vdc";
        public override string Convert(IParam param, FieldPower value, object rawValue)
        {
            if (value.Voltage > 0)
            {
                var builder = new StringBuilder(string.Format("{0}{1}", value.Voltage, s_unit));
                if (value.Voltage == 24) builder.Append(" " + SingletonBase<LanguageManager>.This.UI["Model.IO.Property.FieldPower.Text.Nominal"] + ".");
                // The range is printed through its own string form, followed by the same "Vdc"
                // unit.
                if (value.VoltageRange != null) builder.Append(string.Format(" {0}: {1}{2}", SingletonBase<LanguageManager>.This.UI["Model.IO.Property.FieldPower.Text.VoltageRange"], value.VoltageRange, s_unit));
                return builder.ToString();
            }
            else
            {
                return SingletonBase<LanguageManager>.This.UI["Model.IO.Property.FieldPower.Text.NotUsed"];
            }
        }

        public override FieldPower ConvertBack(IParam param, string value, object rawValue)
        {
            throw new NotImplementedException();
        }
    }
}
