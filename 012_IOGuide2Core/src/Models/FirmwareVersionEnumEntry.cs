using Common.SolmetorParam.EnumEntries;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] FirmwareVersionEnumSet의 열거형 항목
    /// </summary>
    public class FirmwareVersionEnumEntry : EnumEntry<Revision>
    {
        /// <summary>
        /// 항목의 호환 데이터
        /// </summary>
        public CompatibleRevision CompatibleRevision { get; }

        /// <summary>
        /// FirmwareVersionEnumEntry 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        /// <param name="key">항목의 키</param>
        /// <param name="compatibleRevision">항목의 호환 데이터</param>
        public FirmwareVersionEnumEntry(Revision key, CompatibleRevision compatibleRevision) : base(key, compatibleRevision.ToString())
        {
            CompatibleRevision = compatibleRevision;
        }
    }
}
