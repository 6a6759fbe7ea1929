/*
 * Observable base model with a name, description and selection flag. Name changes also raise
 * DisplayName so overrides that build on the name refresh.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public abstract class SolmetorModelBase : ObservableObject, ISolmetorModel
  {
    protected string _name;
    [JsonProperty(Order = -2)]
    public virtual string Name
    {
      get => _name;
      set
      {
        // Set returns true only on an actual change, so DisplayName is not re-raised for equal
        // values.
        if (Set(ref _name, value))
        {
          RaisePropertyChanged(nameof(DisplayName));
        }
      }
    }

    private string _description;
    /// <summary>
    /// The negative orders put Name and Description ahead of other serialized members.
    /// </summary>
    [JsonProperty(Order = -1)]
    public string Description
    {
      get => _description;
      set => Set(ref _description, value);
    }

    [JsonIgnore]
    public virtual string DisplayName => _name;

    private bool _isSelected;
    [JsonIgnore]
    public bool IsSelected
    {
      get => _isSelected;
      set => Set(ref _isSelected, value);
    }

    public override string ToString()
    {
      return DisplayName;
    }
  }
}
