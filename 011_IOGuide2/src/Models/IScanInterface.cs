using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    /// <summary>
    /// スキャンインタフェース定義クラス。
    /// </summary>
    public interface IScanInterface
    {
        /// <summary>
        /// インタフェース名。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 管理中のスキャナー一覧。
        /// </summary>
        List<IScanner> Scanners { get; }

        /// <summary>
        /// スキャンを開始する非同期メソッド。
        /// </summary>
        /// <param name="progress">進捗状況オブジェクト。</param>
        /// <param name="cancelToken">API処理キャンセルトークン。</param>
        Task ScanAsync(ScanProgress progress, CancellationToken cancelToken);
    }
}
