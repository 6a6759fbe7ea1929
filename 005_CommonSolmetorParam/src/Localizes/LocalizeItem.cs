/*
 * A translation key plus optional format parameters, as stored in a LocalizeTable.
 */
namespace Common.SolmetorParam.Localizes
{
    public class LocalizeItem
    {
        public string Key { get; }
        public object[] Parameters { get; }

        public LocalizeItem(string key, params object[] parameters)
        {
            Key = key;
            Parameters = parameters;
        }
    }
}
