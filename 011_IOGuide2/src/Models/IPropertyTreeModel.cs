using IOGuide2.Core.Models;

namespace IOGuide2.Models
{
    /// <summary>
    /// プロパティツリーモデル定義インタフェース。
    /// </summary>
    public interface IPropertyTreeModel : Common.Controls.TreeGridControl.ITreeModel
    {
        /// <summary>
        /// データモデル。
        /// </summary>
        ISolmetorModel Model { get; }

        /// <summary>
        /// モジュールアイテムのプロパティ編集可否。
        /// </summary>
        bool IsEditable { get; }

        /// <summary>
        /// プロパティ設定を反映。
        /// </summary>
        bool ApplyChanges();

        /// <summary>
        /// プロパティ設定を別のモジュールアイテムに反映。
        /// </summary>
        bool ApplyChangesTo(ISolmetorModel model);
    }
}
