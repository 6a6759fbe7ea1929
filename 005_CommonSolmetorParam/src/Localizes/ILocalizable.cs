/*
 * Gives an object a LocalizeTable and a Localize step that applies an ILocalizeConverter.
 */
using Newtonsoft.Json;
namespace Common.SolmetorParam.Localizes
{
    public interface ILocalizable
    {
        [JsonProperty(Order = int.MaxValue)]
        // 多國語
        LocalizeTable LocalizeTable { get; }

        void Localize(ILocalizeConverter converter);
    }
}
