/*
 * Builds display text for an integer current from the localized
 * "Model.NA.Property.PowerDissipation.StringFormat" template, passing the value, "mA" and "@24Vdc"
 * as its arguments; the result is null when UI is null. Converting back always throws.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Converters
{
    /// <summary>
    /// NA: power dissipation을 mA @24Vdc 형식의 문자열로 표시한다.
    /// </summary>
    public class PowerDissipationStringConverter : SingletonConverter<PowerDissipationStringConverter, int, string>
    {
        public override string Convert(IParam param, int value, object rawValue) =>
            SingletonBase<LanguageManager>.This.UI?.Format("Model.NA.Property.PowerDissipation.StringFormat", value, "mA", "@24Vdc");



        public override int ConvertBack(IParam param, string value, object rawValue)
        {
            throw new InvalidOperationException();
        }
    }
}
