/*
 * Bit flags that select what an online comparison covers; All sets every bit except the sign bit.
 */
using System;

namespace IOGuide2.Models
{
    /// <summary>
    /// オンライン比較オプション定義クラス。
    /// </summary>
    [Flags]
    public enum ComparisonOptions
    {
        None = 0,
        Configuration = 1 << 0,
        Parameter = 1 << 1,
        All = int.MaxValue,
    }
}
