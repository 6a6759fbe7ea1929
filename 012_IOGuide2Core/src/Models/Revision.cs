/*
 * Holds a major.minor revision, builds it from text, and packs it into one 16-bit value that
 * ordering reads, while equality and hashing compare the two bytes directly. Parse feeds the
 * constructor, which computes the packed value once, and CompareTo and ToString both read that
 * packed value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models
{
    [JsonConverter(typeof(RevisionJsonConverter))]
    public class Revision : IEquatable<Revision>, IComparable<Revision>
    {
        public byte Major { get; }
        public byte Minor { get; }
        public UInt16 RawRevision { get; }

        public Revision(
            byte major,
            byte minor)
        {
            Major = major;
            Minor = minor;

            // Major goes in the high byte and Minor in the low byte, so 1.2 packs to 0x0102 (258),
            // and numeric order matches major-then-minor order.
            RawRevision = (UInt16)((Major << 8 & 0xff00) | (Minor & 0xff));
        }

        public static Revision Parse(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // Exactly one dot is required, so "1.2.3" or "12" raise FormatException; a non-numeric
            // part or one outside 0–255 makes byte.Parse throw instead.
            var components = value.Split('.');
            if (components.Length == 2)
            {
                var major = byte.Parse(components[0]);
                var minor = byte.Parse(components[1]);

                return new Revision(major, minor);
            }
            else
                throw new FormatException("Failed to parse '" + value + "' as Revision");
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Revision);
        }

        public bool Equals(Revision other)
        {
            return other != null &&
                   Major == other.Major &&
                   Minor == other.Minor;
        }

        public override int GetHashCode()
        {
            var hashCode = 317314336;
            hashCode = hashCode * -1521134295 + Major.GetHashCode();
            hashCode = hashCode * -1521134295 + Minor.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(Revision left, Revision right)
        {
            return EqualityComparer<Revision>.Default.Equals(left, right);
        }

        public static bool operator !=(Revision left, Revision right)
        {
            return !(left == right);
        }

        public int CompareTo(Revision other)
        {
            // A null other sorts before any revision.
            if (other == null)
                return 1;

            if (RawRevision > other.RawRevision)
                return 1;
            else if (RawRevision < other.RawRevision)
                return -1;
            else
                return 0;
        }

        public override string ToString()
        {
            return RevisionUtility.ToRawString(RawRevision);
        }
    }
}
