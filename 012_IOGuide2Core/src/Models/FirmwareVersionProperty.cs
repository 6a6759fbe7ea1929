using IOGuide2.Core.Managers;
using Common.SolmetorParam;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.OptionCollections;
using System.Runtime.InteropServices;
using Common.SolmetorParam.Converters;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [유틸리티 클래스] Revision 파라메터 정보
    /// </summary>
    public class FirmwareVersionProperty : SpecParam<Revision>
    {
        /// <summary>
        /// Revision(filmware version)의 길이
        /// </summary>
        public override int Length => Marshal.SizeOf(typeof(ushort));

        /// <summary>
        /// FirmwareVersionProperty 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        /// <param name="module">Solmetor 모듈(I/O, Expansion)</param>
        public FirmwareVersionProperty(ISolmetorModule module)
            : base(SingletonBase<LanguageManager>.This?.UI["Common.Text.FirmwareVersion"], module.FirmwareVersion)
        {
            IsEditable = true;
            Representation = Representation.Enumeration;
            EnumSet = module.RepositoryValue.FirmwareVersionEnumSet;
        }
    }
}
