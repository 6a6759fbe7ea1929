/*
 * Orders strings naturally by splitting each into runs of digits and non-digits, then comparing
 * matching runs in turn, numbers by value and text ordinally.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IOGuide2.Models
{
    internal class HitachiComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                // A null on either side counts as equal, so nulls get no fixed place in a sort.
                return 0;
            }

            var regex = new Regex(@"\d+|\D+");
            var xParts = regex.Matches(x);
            var yParts = regex.Matches(y);

            var length = Math.Min(xParts.Count, yParts.Count);
            for (int i = 0; i < length; i++)
            {
                var xp = xParts[i].Value;
                var yp = yParts[i].Value;

                // Both runs must parse as int. A digit run paired with text, or one too large for
                // int, takes the ordinal branch. For example, "A2" and "A10" tie on "A", then 2
                // against 10 gives -1.
                if (int.TryParse(xp, out var xn) && int.TryParse(yp, out var yn))
                {
                    var cmp = xn.CompareTo(yn);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                }
                else
                {
                    var cmp = string.Compare(xp, yp, StringComparison.Ordinal);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                }
            }

            // When all shared runs match, the string with fewer runs sorts first.
            return xParts.Count.CompareTo(yParts.Count);
        }
    }
}
