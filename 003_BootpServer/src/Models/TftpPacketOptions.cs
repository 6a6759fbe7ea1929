/*
 * Stores option values as strings under lower-cased names, so lookups ignore case and adding a
 * name again overwrites it. Numbers are stored as text and parsed back on read.
 */
using System.Collections.Generic;
using System.Linq;

namespace BootpServer.Models
{
    public class TftpPacketOptions
    {
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>();

        public string[] GetNames()
        {
            return _options.Keys.ToArray();
        }

        public bool Exists(string name)
        {
            return _options.ContainsKey(name.ToLower());
        }

        public void Add(string name, string value)
        {
            _options[name.ToLower()] = value;
        }

        public void Add(string name, int value)
        {
            Add(name, value.ToString());
        }

        public string GetString(string name, string defaultValue = null)
        {
            name = name.ToLower();

            if (!_options.ContainsKey(name))
                return defaultValue;

            return _options[name];
        }

        public int GetNumber(string name, int defaultValue = -1)
        {
            string str = GetString(name);

            if (str == null)
                return defaultValue;

            // A value that is present but not an integer, such as "abc", returns the default just
            // as a missing name does.
            if (!int.TryParse(str, out int num))
                return defaultValue;

            return num;
        }

    }
}
