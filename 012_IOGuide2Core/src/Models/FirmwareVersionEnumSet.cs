using System.Linq;
using Common.SolmetorParam.EnumEntries;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] 버그 픽스로 2바이트 Revision 값을 써도 되는 펌웨어 버전(SNAP)
    /// </summary>
    public class FirmwareVersionEnumSet : EnumSet<Revision>
    {
        /// <summary>
        /// 약식 문자열
        /// </summary>
        public override string Description => string.Join(", ", this.Select(x => x.Value));

        /// <summary>
        /// firmware 버전에 해당하는 호환 데이터 획득
        /// - 실제 존재하는 펌웨어 버전이면, 펌웨어 버전으로 찾지 않고 Revision 값으로 만든 호환 데이터를 획득하는데 사용
        /// </summary>
        /// <param name="revision">구하려는 펌웨어 버전의 revision 값</param>
        /// <returns>펌웨어 버전에 해당하는 호환 데이터</returns>
        public FirmwareVersionEnumEntry GetCompatibleEnumEntry(ushort revision)
        {
            foreach (FirmwareVersionEnumEntry e in this.Reverse())
            {
                if (e.CompatibleRevision.IsCompatible(revision))
                {
                    return e;
                }
            }

            return this.LastOrDefault() as FirmwareVersionEnumEntry;
        }

        /// <summary>
        /// 펌웨어 버전에 해당하는 호환 데이터 획득
        /// </summary>
        /// <param name="firmwareVersion">구하려는 펌웨어 버전</param>
        /// <returns>펌웨어 버전에 해당하는 호환 데이터</returns>
        public CompatibleRevision GetCompatibleRevision(Revision firmwareVersion)
        {
            return (this[firmwareVersion] as FirmwareVersionEnumEntry)?.CompatibleRevision;
        }

        /// <summary>
        /// 항목 추가
        /// </summary>
        /// <param name="firmwareVersion">펌웨어 버전</param>
        /// <param name="compatibleRevision">호환 데이터</param>
        /// <returns>성공하면 true를 반환하고, 실패하면 false 반환</returns>
        public bool Add(Revision firmwareVersion, CompatibleRevision compatibleRevision)
        {
            return Entries.Add(new FirmwareVersionEnumEntry(firmwareVersion, compatibleRevision));
        }
    }
}
