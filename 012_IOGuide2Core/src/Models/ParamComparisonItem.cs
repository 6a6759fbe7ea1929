/*
 * Compares one parameter, using its enum value when an enum set is defined and its raw value
 * otherwise, on both the project side and the device side. Any result other than Match, including
 * a failed read, becomes ParameterMismatch.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// パラメータ通信情報モデルと正常値を持つアイテムを表します。
    /// </summary>
    public class ParamComparisonItem : ComparisonItem<ICommParam, object>
    {
        public override OnlineComparisonCode OnlineComparisonCode
        {
            get
            {
                if (this.ComparisonResult == ComparisonResult.Match)
                    return OnlineComparisonCode.Matched;

                return OnlineComparisonCode.ParameterMismatch;
            }
        }

        /// <summary>
        /// デフォルト値に使用するインスタンスを初期化します。
        /// </summary>
        public ParamComparisonItem(ICommParam model) : base(model, null)
        {
            // The project side and the online side choose enum or raw independently, by checking
            // ProjectEnumSet and OnlineEnumSet respectively.
            if (model.ProjectEnumSet != null)
            {
                this.ProjectValue = model.ProjectEnumValue;
            }
            else
            {
                this.ProjectValue = model.ProjectValue;
            }
        }

        /// <summary>
        /// モジュールの書込み済み値を再設定します。
        /// </summary>
        public void UpdateOnlineValue()
        {
            // Until this runs, OnlineValue is null and the item reports ParameterMismatch.
            if (Model.OnlineEnumSet != null)
            {
                this.OnlineValue = Model.OnlineEnumValue;
            }
            else
            {
                this.OnlineValue = Model.OnlineValue;
            }
        }
    }
}
