/*
 * Compares one adapter in a fixed order: its model name, then each IO module, then its own
 * parameters, and returns the first code that is not Matched. The IO items are built at
 * construction from the adapter's expansion slots, skipping modules with NonIDType set, and they
 * all share the size-compare setting. ParamItems starts empty here.
 */
using System.Collections.Generic;
using IOGuide2.Core.Extensions;

namespace IOGuide2.Core.Models
{
    public class NAComparisonItem : ComparisonItem<SolmetorNA, string>
    {
        /// <summary>
        /// IOサイズ比較の有効の有無を取得します。
        /// </summary>
        public bool IOSizeCompare { get; }

        /// <summary>
        /// IO比較項目一覧を取得します。
        /// </summary>
        public List<IOComparisonItem> IOItems { get; }

        /// <summary>
        /// パラメータ比較項目一覧を取得します。
        /// </summary>
        public List<ParamComparisonItem> ParamItems { get; }

        public override OnlineComparisonCode OnlineComparisonCode
        {
            get
            {
                if (this.ComparisonResult != ComparisonResult.Match)
                    return OnlineComparisonCode.ConfigurationMismatch;

                // Modules are checked in slot order, so the first mismatching module's code wins
                // over any later module and over the adapter's parameters.
                foreach(var item in IOItems)
                {
                    if (item.OnlineComparisonCode != OnlineComparisonCode.Matched)
                        return item.OnlineComparisonCode;
                }

                foreach (var item in ParamItems)
                {
                    if (item.OnlineComparisonCode != OnlineComparisonCode.Matched)
                    {
                        return item.OnlineComparisonCode;
                    }
                }
                return OnlineComparisonCode.Matched;

            }
        }

        public NAComparisonItem(SolmetorNA model, bool ioSizeCompare)
            : base(model, model.ModelName)
        {
            IOSizeCompare = ioSizeCompare;
            IOItems = new List<IOComparisonItem>();
            ParamItems = new List<ParamComparisonItem>();

            foreach (SolmetorIO io in model.IOExpansionSlot)
            {
                if (!io.NonIDType)
                {
                    // UDIO,NullIOなどの特殊IO機種は除く
                    IOItems.Add(new IOComparisonItem(io, this.IOSizeCompare));
                }
            }
        }

        public override string ToString() => Model?.DisplayName;
    }
}
