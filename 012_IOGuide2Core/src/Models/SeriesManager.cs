using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 시리즈 관리자.
    /// </summary>
    public static class SeriesManager
    {
        #region Properties..
        /// <summary>
        /// 시리즈 비교에 사용하는 문자열 비교 방식을 가져오거나 설정한다.
        /// </summary>
        public static IComparer<string> SeriesComparer { get; set; }
        #endregion
    }
}
