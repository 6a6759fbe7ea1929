using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Conversions;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.Localizes;
using System;
using IOGuide2.Core.Models;

namespace IOGuide2.Core
{
    /// <summary>
    /// Enum 항목과 Parameter Value를 대응 시킵니다 
    /// </summary>
    public class EnumerationConversion : Conversion, ILocalizable
    {
        public const string NAME = "Enumeration";

        /// <summary>
        /// Enum 항목과 Parameter Value를 대응하는 항목의 집합입니다.
        /// </summary>
        public IEnumSet EnumSet { get; }

        /// <summary>
        /// Enum 항목 이름을 번역하기 위한 정보
        /// </summary>
        public LocalizeTable LocalizeTable { get; }

        public EnumerationConversion(IEnumSet enumSet, int priority) : base(priority)
        {
            EnumSet = enumSet;
        }

        public void Localize(ILocalizeConverter converter)
        {
            ((ILocalizable)EnumSet)?.Localize(converter);
        }
    }
}
