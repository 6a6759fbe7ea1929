/*
 * Small collection helpers for index bounds checking, next-item lookup and recursive tree
 * flattening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsIndexValid<T>(this T collection, int index) where T : ICollection
        {
            return index >= 0 && index < collection.Count;
        }

        public static T? GetNextItem<T>(this IList<T> list, T item)
        {
            // IndexOf finds the first occurrence, and a missing or last item yields default.
            var index = list.IndexOf(item);
            return (index >= 0 && index < list.Count - 1) ? list[index + 1] : default;
        }

        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> selector)
        {
            // Walks depth-first in pre-order and treats null children as empty: root A with
            // children B (which has child C) and D yields A, B, C, D.
            return source.SelectMany(item => new[] { item }.Concat(selector(item)?.Flatten(selector) ?? Enumerable.Empty<T>()));
        }
    }
}
