/*
 * String helpers for searching and splitting with optional case sensitivity, plus CSV field
 * quoting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string target, bool caseSensitive)
        {
            // A null or empty target always counts as contained.
            if (string.IsNullOrEmpty(target))
                return true;

            if (caseSensitive)
            {
                return source.Contains(target);
            }

            return source.ToUpper().Contains(target.ToUpper());
        }

        public static string[] Split(this string target, string separator, bool caseSensitive)
        {
            var result = new List<string>();
            StringComparison stringComparison = StringComparison.CurrentCulture;
            if (!caseSensitive)
                stringComparison = StringComparison.CurrentCultureIgnoreCase;

            var index = 0;
            // Separators are kept as their own elements with the source's casing, so "a,b" gives
            // a, ",", b. A leading separator adds no empty piece, but a trailing one leaves a
            // final empty string.
            while ((index = target.IndexOf(separator, stringComparison)) != -1)
            {
                if (index > 0)
                    result.Add(target.Substring(0, index));
                result.Add(target.Substring(index, separator.Length).ToString());
                target = target.Substring(index + separator.Length);
            }
            result.Add(target);
            return result.ToArray();
        }

        public static string? ToCsvField(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Quotes only fields containing a comma, quote or line break, doubling inner
                // quotes so that a"b becomes "a""b". Null or whitespace input is returned as is.
                bool containsQuotes = (value.Contains(",") || value.Contains("\"") || value.Contains("\r") || value.Contains("\n"));
                if (containsQuotes)
                {
                    value = value.Replace("\"", "\"\"");
                    return "\"" + value + "\"";
                }
            }
            return value;
        }
    }
}
