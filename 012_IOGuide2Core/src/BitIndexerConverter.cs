using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IOGuide2.Core.Extensions;

namespace IOGuide2.Core
{
    /// <summary>
    /// has multiple bit It displays the mapping of data and bit index.
    /// </summary>
    public class BitIndexerConverter : Common.SolmetorParam.Converters.Converter<byte[], string>, ILocalizable
    {
        public const string NAME = "BitIndexer";

        public LocalizeTable LocalizeTable { get;  }

        /// <summary>
        /// Compose of bit and bit number. (Bit index, Mapped name)
        /// </summary>
        public Dictionary<int, string> IndexTable { get; }

        /// <summary>
        /// Create a BitIndexerConverter.
        /// </summary>
        /// <param name="indexTable">Compose of bit and bit number. (Bit index, Mapped name)</param>
        public BitIndexerConverter(Dictionary<int, string> indexTable, LocalizeTable localizeTable)
        {
            IndexTable = indexTable ?? throw new ArgumentNullException(nameof(indexTable));
            LocalizeTable = localizeTable ?? throw new ArgumentNullException(nameof(localizeTable));
        }

        /// <summary>
        /// Convert the data to a string.
        /// </summary>
        /// <param name="value">data</param>
        /// <returns>The mapped index string</returns>
        public override string Convert(IParam param, byte[] value, object rawValue)
        {
            var outputList = new List<string>();
            var values = new BitArray(value);
            foreach (var table in IndexTable)
            {
                if (values.IsIndexValid(table.Key))
                {
                    outputList.Add($"{table.Value}: {(values[table.Key] ? 1 : 0)}");
                }
            }

            return string.Join(", ", outputList);
        }

        public override byte[] ConvertBack(IParam param, string value, object rawValue)
        {
            throw new NotImplementedException();
        }

        public void Localize(ILocalizeConverter converter)
        {
            if(converter!=null)
            {
                foreach (int key in IndexTable.Keys.ToArray())
                {
                    string name = converter.Localize(LocalizeTable, key.ToString());
                    if(name!=null)
                    {
                        IndexTable[key] = name;
                    }                    
                }
            }
        }

        /// <summary>
        /// Create a BitIndexerConverter by parsing the string.
        /// </summary>
        /// <param name="value">string from ToString() function of BitIndexerConverter</param>
        /// <returns></returns>
        public static BitIndexerConverter Parse(string value)
        {
            var exception = new FormatException("Failed to parse '" + value + "' as BitIndexerConverter");
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));
            string[] array = value.Trim().Split('(', ')');
            if (array.Length == 3)
            {
                if (array[0] == NAME)
                {
                    string[] targettedArray = array[1].Split(',');
                    var localizeTable = new LocalizeTable();
                    var indexTable = new Dictionary<int, string>();
                    foreach (var item in targettedArray)
                    {
                        var row = item.Split(':');
                        if (row.Length == 2)
                        {
                            indexTable.Add(int.Parse(row[0]), row[1]);
                            localizeTable.Add(row[0], row[1]);
                        }
                        else throw exception;
                    }

                    return new BitIndexerConverter(indexTable, localizeTable);
                }
            }
            throw exception;
        }
    }
}
