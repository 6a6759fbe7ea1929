/*
 * Defines the base parameter as a node in a tree. Parent and Children link the nodes, Path and
 * Find address them by string, and Execute sits beside a CommandExecuted event that carries
 * dependency parameters. The public Parent has only a getter, and the internal IParamInternal
 * redeclares it with a setter that only this assembly can reach. Settings are serialized to JSON,
 * while derived values such as DisplayName, Length and Path are ignored.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.DependencyResolvers;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.Validators;
using Common.SolmetorParam.StructEntryInfos;
using Common.SolmetorParam.Utilities;
using Common.SolmetorParam.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Common.SolmetorParam.Localizes;

namespace Common.SolmetorParam
{
    public delegate void CommandExecutedEvent(IParam param, IEnumerable<IParam> dependencyParams);
    internal interface IParamInternal : IParam
    {
        [JsonIgnore]
        new IParam Parent { get; set; }
    }

    public interface IParam : ILocalizable, INotifyPropertyChanged
    {
        event CommandExecutedEvent CommandExecuted;

        [JsonIgnore]
        IParam Parent { get; }

        [JsonProperty]
        DependencyResolverList DependencyResolvers { get; }

        [JsonProperty]
        List<IParam> DependencyParams { get; }           

        [JsonProperty]
        string Name { get; set; }

        [JsonProperty]
        string Description { get; set; }

        [JsonIgnore]
        string DisplayName { get; }

        [JsonProperty]
        object Tag { get; set; }

        [JsonIgnore]
        int Length { get; }

        /// <summary>
        /// Written to JSON as the enum name rather than its number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        Representation Representation { get; set; }

        [JsonIgnore]
        bool IsStructEntry { get; }

        [JsonProperty]
        StructEntryInfo StructEntryInfo { get; set; }

        [JsonProperty]
        IValidator Validator { get; set; }

        [JsonIgnore]
        string Path { get; }             

        /// <summary>
        /// Order int.MaxValue-1 writes Children after the other properties but before LocalizeTable
        /// at int.MaxValue, and TypeNameHandling.None omits type names for the child items.
        /// </summary>
        [JsonProperty(Order = int.MaxValue-1, TypeNameHandling = TypeNameHandling.None)]
        IList<IParam> Children { get; }

        [JsonProperty]
        bool IsVisible { get; set; }
        [JsonProperty]
        // 是否能編輯: 參數是否能寫入Project的檔案中
        bool IsEditable {get;set;}

        IParam Find(string path);

        void Execute();
    }
}
