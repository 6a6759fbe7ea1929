/*
 * Defines a parameter with a single value, unlike the online and project pair of ICommParam. Value
 * and RawValue sit alongside a Converter, an EnumSet with its current EnumEntry, and a ValueUnit.
 * ValueChanged and RaiseValueChanged report changes.
 */
using System;
using System.ComponentModel;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.EventArgs;
using Common.SolmetorParam.Localizes;
using Newtonsoft.Json;

namespace Common.SolmetorParam
{
    public delegate void ValueChangedEvent(object sender, SpecParamChangedEventArgs args);
    
    public interface ISpecParam : IParam, ILocalizable, INotifyPropertyChanged
    {
        [JsonIgnore]
        Type RawType { get; }

        [JsonIgnore]
        Type ConvertedType { get; }

        [JsonIgnore]
        object Value { get; set; }
        [JsonIgnore]
        object RawValue { get; set; }

        [JsonProperty]
        string ValueUnit { get; set; }

        [JsonProperty]
        IEnumSet EnumSet { get; set; }

        [JsonIgnore]
        IEnumEntry EnumEntry { get; }

        [JsonProperty]
        IConverter Converter { get; set; }

        event ValueChangedEvent ValueChanged;

        void RaiseValueChanged();
    }
   
    public interface ISpecParam<T> : ISpecParam, IParam, ILocalizable, INotifyPropertyChanged
    {
        /// <summary>
        /// Hides the object-typed RawValue with one typed as T.
        /// </summary>
        new T RawValue { get; set; }        
    }   
}
