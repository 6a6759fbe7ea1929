/*
 * Maps keys of type T to display strings. A lookup scans the entries for the first key that is
 * equal under the default comparer. The untyped indexer first converts its key to T, and Localize
 * passes the converter to each entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json;

namespace Common.SolmetorParam.EnumEntries
{
    /// <summary>
    /// Json.NET serializes this as an object with its properties, not as the array its IEnumerable
    /// interface would otherwise produce.
    /// </summary>
    [JsonObject]
    public class EnumSet<T> : IEnumSet, IEnumerable<EnumEntry<T>>
    {
        // 추가한 순서대로 열거된다 (삭제는 없음)
        public HashSet<EnumEntry<T>> Entries { get; } = new HashSet<EnumEntry<T>>();

        IEnumerable<IEnumEntry> IEnumSet.Entries => Entries;

        public LocalizeTable LocalizeTable { get; } = new LocalizeTable();

        public virtual string Description => string.Join(", ", Entries.Select(x => $"{x.Key}: {x.Value}"));

        public EnumEntry<T> this[T index] => Entries.FirstOrDefault(x => EqualityComparer<T>.Default.Equals(x.Key, index));

        IEnumEntry IEnumSet.this[object index]
        {
            get
            {
                if (index is T key) return this[key];
                try
                {
                    // An enum T takes numbers through Enum.ToObject, e.g. 2 becomes the member
                    // with value 2. Other types go through Convert.ChangeType, so 300 for a byte
                    // set, or any value that can't be converted, gives null instead of throwing.
                    return this[typeof(T).IsEnum
                        ? (T)Enum.ToObject(typeof(T), index)
                        : (T)System.Convert.ChangeType(index, typeof(T), CultureInfo.InvariantCulture)];
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
                {
                    return null;
                }
            }
        }

        public void Add(T key, string value)
        {
            // An entry the set already holds as equal is dropped without notice; the overload
            // below reports it.
            Entries.Add(new EnumEntry<T>(key, value));
        }

        public bool Add(EnumEntry<T> entry)
        {
            return Entries.Add(entry);
        }

        public void Localize(ILocalizeConverter converter)
        {
            foreach (var entry in Entries)
            {
                entry.Localize(converter);
            }
        }

        public IEnumerator<EnumEntry<T>> GetEnumerator() => Entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
