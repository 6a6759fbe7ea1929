/*
 * Base for maximum-data-size rules: subclasses pass a localized type label, fill Properties with
 * their size parameters and implement Validate over the configurators.
 */
using Common.SolmetorParam;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
  public abstract class MaxDataSize : IMaxDataSize
  {
    [JsonIgnore]
    public string Type { get; }

    [JsonIgnore]
    public IEnumerable<ISpecParam> Properties { get; protected set; }

    public MaxDataSize(string description)
    {
      Type = description;
    }

    /// <summary>
    /// Validate the target IO devices.
    /// </summary>
    public abstract void Validate(NAConfigurator naConfigurator);
  }
}
