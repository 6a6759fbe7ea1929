/*
 * A set of release notes kept unique by version, whose last enumerated note gives the latest
 * version. Validate requires at least one note and versions in ascending order as the set
 * enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class ReleaseNotes : HashSet<ReleaseNote>
    {
        /// <summary>
        /// Two notes are equal when their Version values are equal, whatever their date or content.
        /// Every note hashes to the same value, so adding a second note with an existing version
        /// returns false and keeps the first.
        /// </summary>
        private class ReleaseNoteComparer : IEqualityComparer<ReleaseNote>
        {
            public bool Equals(ReleaseNote x, ReleaseNote y)
            {
                if (x.Version == y.Version)
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(ReleaseNote obj)
            {
                return 0;
            }
        }

        /// <summary>
        /// Last() throws InvalidOperationException on an empty set, which Validate rules out.
        /// </summary>
        public Version LatestVersion
        {
            get { return LatestReleaseNote.Version; }
        }
        
        public ReleaseNote LatestReleaseNote
        {
            get { return this.Last(); }
        }

        public ReleaseNotes() :
            base(new ReleaseNoteComparer())
        { }

        public void Validate()
        {
            if (this.Any() == false)
            {
                throw new Exception("Release notes cannot be empty.");
            }

            if (IsSorted(this.ToList(), x => x.Version) == false)
            {
                throw new Exception("Release versions are not sorted by version.");
            }
        }

        /// <summary>
        /// Checks each adjacent pair; equal keys count as sorted, and lists of zero or one item
        /// pass.
        /// </summary>
        private static bool IsSorted<T, TKey>(List<T> list, Func<T, TKey> keySelector) where TKey : IComparable<TKey>
        {
            for (int i = 1; i < list.Count; i++)
            {
                if (keySelector(list[i - 1]).CompareTo(keySelector(list[i])) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses the version with Version.Parse and the date as yyyy-MM-dd, throwing
        /// FormatException on bad text.
        /// </summary>
        public void Add(string version, string dateTime, string releaseNote)
        {
            base.Add(new ReleaseNote(Version.Parse(version), DateTime.ParseExact(dateTime, "yyyy-MM-dd", null), releaseNote));
        }
    }
}
