namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Network Adapter의 유형
    /// </summary>
    public enum NetworkAdapterType
    {
        /// <summary>
        /// 물리(Physical) 네트워크 카드 1개
        /// </summary>
        Normal,

        /// <summary>
        /// 물리(Physical) 네트워크 카드 2개
        /// </summary>
        Dual
    }
}
