namespace IOGuide2.Assets
{
    /// <summary>
    /// 画像リソースのキー定義クラス。
    /// </summary>
    /// <remarks>
    /// [KEY.NAME]の書式でリソース定義すること.
    /// ※ VECTOR IMAGE が含まれるリソースファイル名は「IconKeys」クラスで定義する.
    /// </remarks>
    internal static class ImageKeys
    {
        /// <summary>
        /// スキャン不可能なNA。
        /// </summary>
        public const string UnknownNA = "UnknownNA";

        /// <summary>
        /// スキャン不可能なIO。
        /// </summary>
        public const string UnknownIO = "UnknownIO";

        /// <summary>
        /// スプラッシュスクリーン。
        /// </summary>
        public const string SplashScreen = "SplashScreen";
    }
}
