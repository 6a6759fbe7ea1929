/*
 * Looks up localized text by key, or by table and property name.
 */
namespace Common.SolmetorParam.Localizes
{
    public interface ILocalizeConverter
    {
        string this[string index] { get; }

        string Localize(LocalizeTable table, string propertyName);
    }
}
