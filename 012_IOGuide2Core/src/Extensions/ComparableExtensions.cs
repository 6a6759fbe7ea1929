/*
 * Clamps a comparable value type into an inclusive range using CompareTo.
 */
using System;

namespace IOGuide2.Core.Extensions
{
    public static class ComparableExtensions
    {
        public static T Clamp<T>(this T value, T min, T max) where T : struct, IComparable<T>
        {
            // Checks min first; for example, 7.Clamp(0, 5) passes this test and returns 5 from the
            // max branch.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            else if (value.CompareTo(max) > 0)
            {
                return max;
            }
            else
                return value;
        }
    }
}
