/*
 * A localizable set of enum entries looked up by key object; Entries are serialized even when item
 * references loop.
 */
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Common.SolmetorParam.EnumEntries
{
    public interface IEnumSet : ILocalizable
    {
        [JsonIgnore]
        string Description { get; }

        IEnumEntry this[object index] { get; }

        [JsonProperty(ItemReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
        IEnumerable<IEnumEntry> Entries { get; }
    }
}
