/*
 * Top level of the comparison tree: one NAComparisonItem for each adapter that has a communication
 * bus, with the project's own value fixed at true. Its code is the code of the first adapter that
 * does not match, or Matched when every adapter matches or there are none.
 */
using System.Collections.Generic;
using IOGuide2.Core.Extensions;

namespace IOGuide2.Core.Models
{
    public class ProjectComparisonItem : ComparisonItem<Project, bool>
    {
        /// <summary>
        /// NA比較項目一覧を取得します。
        /// </summary>
        public List<NAComparisonItem> NAItems { get; }

        public override OnlineComparisonCode OnlineComparisonCode
        {
            get
            {
                foreach (var item in NAItems)
                {
                    if (item.OnlineComparisonCode != OnlineComparisonCode.Matched)
                        return item.OnlineComparisonCode;
                }
                return OnlineComparisonCode.Matched;
            }
        }

        public ProjectComparisonItem(Project project, bool ioSizeCompare)
            : base(project, true) // プロジェクトは常にtrue
        {
            NAItems = new List<NAComparisonItem>();

            // Adapters without a bus are left out entirely, so they never affect the result.
            foreach (var na in project.NAList)
            {
                // 通信パスが無いNAは除く
                if (na.CommBus != null)
                {
                    NAComparisonItem item = new NAComparisonItem(na, ioSizeCompare);
                    NAItems.Add(item);
                }
            }
        }

        public override string ToString() => Model?.DisplayName;
    }
}
