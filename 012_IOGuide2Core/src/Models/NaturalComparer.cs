/*
 * Orders strings so that digit runs compare by numeric value and other runs compare ordinally, one
 * part at a time. For "item2" and "item10" the parts "item" tie, then 2 < 10, so "item2" sorts
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IOGuide2.Core.Models
{
    class NaturalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                return 0;
            }

            var regex = new Regex(@"\d+|\D+");
            MatchCollection xParts = regex.Matches(x);
            MatchCollection yParts = regex.Matches(y);

            int length = Math.Min(xParts.Count, yParts.Count);

            for (int i = 0; i < length; i++)
            {
                string xPart = xParts[i].Value;
                string yPart = yParts[i].Value;

                int xNumber;
                int yNumber;

                // A digit run too long for int fails to parse, and the pair then falls back to
                // ordinal comparison.
                bool xIsNumber = int.TryParse(xPart, out xNumber);
                bool yIsNumber = int.TryParse(yPart, out yNumber);

                if (xIsNumber && yIsNumber)
                {
                    int result = xNumber.CompareTo(yNumber);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = string.Compare(xPart, yPart, StringComparison.Ordinal);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }

            // When all shared parts are equal, the string with fewer parts sorts first, so "a1"
            // comes before "a1b".
            return xParts.Count.CompareTo(yParts.Count);
        }
    }
}
