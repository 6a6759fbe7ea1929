/*
 * Looks up localized text in a JSON document by token path and falls back to the key itself
 * whenever a lookup or format fails. Localize resolves a property through a LocalizeTable entry
 * and fills in its Parameters, while Format fills in arguments supplied by the caller.
 */
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;

namespace IOGuide2.Core.Localizes
{
    public class LocalizeConverter : ILocalizeConverter
    {
        public JObject JObject { get; }

        public string this[string index]
        {
            get
            {
                // Keys containing spaces are treated as literal text and returned unchanged; other
                // keys are JSON paths such as Common.Text.Max.
                if (!string.IsNullOrEmpty(index) && !index.Contains(" "))
                {
                    try
                    {
                        var token = JObject?.SelectToken(index);
                        if(token is not null)
                            return token.ToString();
                    }
                    catch { }
                }

                return index;
            }
        }

        public LocalizeConverter(JObject jObject)
        {
            JObject = jObject ?? throw new ArgumentNullException("jObject");
        }

        public LocalizeConverter(string filePath)
        {
            // Reads and parses the whole file; I/O and JSON errors propagate to the caller.
            JObject = JObject.Parse(File.ReadAllText(filePath));
        }

        public string Localize(LocalizeTable table, string propertyName)
        {
            if (table is not null && table.TryGetValue(propertyName, out LocalizeItem item))
            {
                try
                {
                    if (item.Parameters != null)
                    {
                        var template = this[item.Key];
                        return string.Format(template, item.Parameters);
                    }
                    else
                    {
                        return this[item.Key];
                    }
                }
                catch
                {
                    return item.Key;
                }
            }

            // Null signals that there is no table or no entry for propertyName, unlike the key
            // fallback used when formatting fails.
            return null;
        }

        public string Format(string key, params object[] arg0) 
        {
            try
            {
                return string.Format(this[key], arg0);
            }
            catch
            {
                return key;
            }
        }
    }
}
