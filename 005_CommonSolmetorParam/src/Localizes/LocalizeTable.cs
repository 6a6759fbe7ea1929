/*
 * Adding a key string stores it with no parameters. A repeated property name throws, as
 * Dictionary.Add does.
 */
using System.Collections.Generic;

namespace Common.SolmetorParam.Localizes
{
    // 속성 이름 → 번역 키
    public class LocalizeTable : Dictionary<string, LocalizeItem>
    {
        public void Add(string propertyName, string key)
        {
            Add(propertyName, new LocalizeItem(key));
        }
    }
}
