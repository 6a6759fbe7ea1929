using IOGuide2.AutoUpdater.Common;
using System.Threading.Tasks;

namespace IOGuide2.Bootstrappers
{
    /// <summary>
    /// アプリケーション実行起点インタフェース。
    /// </summary>
    internal interface IBootstrapper
    {
        /// <summary>
        /// コマンドライン解析確認インタフェース。
        /// </summary>
        ICommandLine CommandLine { get; }

        /// <summary>
        /// 初期化タスク。
        /// </summary>
        Task LoadAsync();

        /// <summary>
        /// アプリケーション実行と同時に呼び出されるメソッド。
        /// </summary>
        /// <param name="app"></param>
        void Run(App app);

        /// <summary>
        /// アプリケーション終了前に呼び出されるメソッド。
        /// </summary>
        void CleanUp();

        /// <summary>
        /// ウィンドウメッセージ転送ハンドラ。
        /// </summary>
        nint WndProc(nint hWnd, int msg, nint wParam, nint lParam, ref bool handled);
    }
}
