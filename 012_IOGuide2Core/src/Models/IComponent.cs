using CommunityToolkit.Mvvm.ComponentModel;
using Common.SolmetorParam;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.Ports;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// NA, IO가 공통으로 구현해야 할 Interface
    /// </summary>
    public interface IComponent : ISolmetorModel, IHasParameter, ILocalizable
    {
        /// <summary>
        /// NA Model을 반환한다.
        /// </summary>
        [JsonIgnore]
        SolmetorNA NA { get; }

        /// <summary>
        /// IO Model을 반환한다.
        /// </summary>
        [JsonIgnore]
        SolmetorIO IO { get; }

        /// <summary>
        /// Parameter 집합을 반환한다. 
        /// NA의 경우 Module에 있는 Parameter 와 Component(식별자) Parameter를 반환한다.
        /// IO의 경우 Component(식별자) Parameter만 반환한다.
        /// </summary>
        [JsonIgnore]
        ObservableCollection<IParam> Parameters { get; }

        /// <summary>
        /// 내부 Module들을 초기화한다.
        /// </summary>
        void Init();

        void SetCommPorts(ICommPort commPort);
    }

    /// <summary>
    /// Caution Plugin과 Component Control에서만 의존하는 Interface
    /// </summary>
    internal interface IComponentInternal : IComponent
    {
        /// <summary>
        /// IO Model을 반환한다.
        /// </summary>
        [JsonIgnore]
        new SolmetorIO IO { get; set; }
    }
}
