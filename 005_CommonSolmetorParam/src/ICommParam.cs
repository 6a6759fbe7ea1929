/*
 * Defines a communicated parameter that holds two sides of one value. The online side is read from
 * or written to a device through CommPort using CommInfo, and the project side can be set
 * directly. Each side has its own raw value, converted value, enum entry, converter, unit and
 * change event, with a matching Raise method. JSON keeps the defining data such as DefaultValue,
 * enum sets, converters, units and CommInfo, and leaves out the live values, IsOnline and
 * CommPort.
 */
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json;
using System;

namespace Common.SolmetorParam
{
    public delegate void CommParamValueChangedEvent(object sender, CommParamValueChangedEventArgs args);

    public interface ICommParam : IParam, ILocalizable, INotifyPropertyChanged
    {
        [JsonIgnore]
        Type RawType { get; }
        [JsonProperty]
        object DefaultValue { get; }

        /// <summary>
        /// The online raw value is read-only here, while the project raw value below is settable.
        /// </summary>
        [JsonIgnore]
        object OnlineRawValue { get; }
        [JsonIgnore]
        object ProjectRawValue { get; set; }
        [JsonIgnore]
        object OnlineValue { get; }
        [JsonIgnore]
        object ProjectValue { get; set; }
        [JsonIgnore]
        string OnlineEnumValue { get; }
        [JsonIgnore]
        string ProjectEnumValue { get; }
        [JsonIgnore]
        IEnumEntry OnlineEnumEntry { get; }
        [JsonIgnore]
        IEnumEntry ProjectEnumEntry { get; }

        /// <summary>
        /// EnumSet, Converter and ValueUnit have only setters, alongside their separate Online and
        /// Project getters.
        /// </summary>
        [JsonIgnore]
        IEnumSet EnumSet { set; }

        [JsonProperty]
        IEnumSet OnlineEnumSet { get; set; }
        [JsonProperty]
        IEnumSet ProjectEnumSet { get; set; }    
        
        [JsonIgnore]
        IConverter Converter { set; }

        [JsonProperty]
        IConverter OnlineValueConverter { get; set; }
        [JsonProperty]
        IConverter ProjectValueConverter { get; set; }

        [JsonIgnore]
        string ValueUnit { set; }
        [JsonProperty]
        string OnlineValueUnit { get; set; }
        [JsonProperty]
        string ProjectValueUnit { get; set; }

        event CommParamValueChangedEvent OnlineValueChanged;
        event CommParamValueChangedEvent ProjectValueChanged;

        [JsonIgnore]
        bool IsOnline { get; set; }
        [JsonIgnore]
        ICommPort CommPort { get; set; }
        [JsonProperty]
        ICommInfo CommInfo { get; set; }
        Task ReadOnlineValueAsync(CancellationToken cancelToken);
        Task WriteOnlineValueAsync(object value, CancellationToken cancelToken, bool readAfterWrite = true);

        void RaiseIsOnlineChanged();
        void RaiseOnlineValueChanged();
        void RaiseProjectValueChanged();
    }
}
