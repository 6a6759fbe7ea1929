/*
 * Formats an integer current as display text such as "<localized Max> 120mA @5Vdc"; if no
 * LanguageManager instance exists, the label part comes out empty. Converting back always throws,
 * so the value is display-only.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using IOGuide2.Core.Managers;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Converters
{
    /// <summary>
    /// 5V일때의 최대 power dissipation을 mA 단위의 문자열로 표시한다.
    /// </summary>
    public class IOPowerDissipationStringConverter : SingletonConverter<IOPowerDissipationStringConverter, int, string>
    {
        public override string Convert(IParam param, int value, object rawValue) =>
             string.Format("{0} {1}{2}", SingletonBase<LanguageManager>.This?.UI["Common.Text.Max"], value, "mA @5Vdc");



        public override int ConvertBack(IParam param, string value, object rawValue)
        {
            throw new InvalidOperationException();
        }
    }
}
