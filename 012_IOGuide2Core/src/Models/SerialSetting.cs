/*
 * Holds one serial-link configuration as a value type with four public fields, independent of any
 * open port. Static choice sets list what a user may pick for each field, and ToString reads the
 * parity and stop-bit labels back from those sets. Equals, the hash and both operators use the
 * same four fields, so two settings match only when every field matches.
 */
using System;
using System.IO.Ports;
using Common.SolmetorParam.EnumEntries;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// <see cref="SerialPort"/>완전히 독립 된 객체로  사용할 수 있는 구조체
    /// </summary>
    public struct SerialSetting : IEquatable<SerialSetting>
    {
        /// <summary>
        /// These speeds are only the offered choices; the BaudRate field itself accepts any int.
        /// </summary>
        public static readonly EnumSet<int> BaudRateEnumSet = new EnumSet<int>
        {
            { 1200 , "1200" },
            { 2400 ,"2400" },
            { 4800 ,"4800" },
            { 9600 ,"9600" },
            { 14400 ,"14400" },
            { 19200 ,"19200" },
            { 38400 ,"38400" },
            { 56000 ,"56000" },
            { 57600 ,"57600" },
            { 115200 ,"115200" },
            { 128000 ,"128000" },
            { 256000 ,"256000" } 
        };

        public static readonly EnumSet<int> DataBitsEnumSet = new EnumSet<int>
        {
            { 5 , "5"},
            { 6 , "6"},
            { 7 , "7"},
            { 8 , "8"},
        };

        public static readonly EnumSet<Parity> ParityEnumSet = new EnumSet<Parity>
        {
            { Parity.None , "None"},
            { Parity.Odd , "Odd"},
            { Parity.Even , "Even"},
        };

        public static readonly EnumSet<StopBits> StopBitsEnumSet = new EnumSet<StopBits>
        {
            { StopBits.One , "1"},
            { StopBits.OnePointFive , "1.5"},
            { StopBits.Two , "2"},
        };

        /// <summary>
        /// A new value is built on every read, so changing the returned copy never changes later
        /// defaults.
        /// </summary>
        public static SerialSetting Default => new SerialSetting
        {
            BaudRate = 115200,
            DataBits = 8,
            Parity = Parity.None,
            StopBits = StopBits.One
        };

        public int BaudRate;

        public int DataBits;
        
        /// <summary>
        /// Stored in JSON as the enum name, for example "Even", instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Parity Parity;

        [JsonConverter(typeof(StringEnumConverter))]
        public StopBits StopBits;

        /// <summary>
        /// The labels come from the choice sets, so Default reads as "115200, 8, None, 1"; if a
        /// lookup yields null, that part prints empty.
        /// </summary>
        public override string ToString() => $"{BaudRate.ToString()}, {DataBits.ToString()}, " +
                                             $"{ParityEnumSet[Parity]?.Value}, {StopBitsEnumSet[StopBits]?.Value}";

        public override bool Equals(object obj) => obj is SerialSetting setting && Equals(setting);

        public bool Equals(SerialSetting other) => BaudRate == other.BaudRate && DataBits == other.DataBits &&
                                                   Parity == other.Parity && StopBits == other.StopBits;

        public override int GetHashCode()
        {
            // Mixes the same four fields Equals compares, so equal settings always hash alike.
            int hashCode = 1986850221;
            hashCode = hashCode * -1521134295 + BaudRate.GetHashCode();
            hashCode = hashCode * -1521134295 + DataBits.GetHashCode();
            hashCode = hashCode * -1521134295 + Parity.GetHashCode();
            hashCode = hashCode * -1521134295 + StopBits.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(SerialSetting left, SerialSetting right) => left.Equals(right);
        /// <summary>
        /// Built on == so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(SerialSetting left, SerialSetting right) => !(left == right);
    }
}
