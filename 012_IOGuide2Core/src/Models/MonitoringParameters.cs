/*
 * Observable list of communication parameters used for monitoring. Its localized Name is looked up
 * on each read and kept out of JSON.
 */
using System.Collections.ObjectModel;
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public sealed class MonitoringParameters : ObservableCollection<ICommParam>
    {
        [JsonIgnore]
        public string Name => LanguageManager.This?.UI?[nameof(UIMessageCode.Model) + "." + nameof(MonitoringParameters) + "." + nameof(Name)];
    }
}
