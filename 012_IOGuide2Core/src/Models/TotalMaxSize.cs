/*
 * Limits the combined input and output size of the IO configurators. Each configurator's input and
 * output lengths are added to a running total, and MaxIOSizeExceeded is ORed into the configurator
 * at which the total goes past the limit.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public class TotalMaxSize : MaxDataSize
  {
    public ISizeValue Size { get; }
    [JsonIgnore]
    public TotalMaxSizeProperty TotalMaxSizeProperty { get; }

    public TotalMaxSize(ISizeValue size) : base(LanguageManager.This.UI["Model.NA.Property.MaxDataSize.Type.Total"])
    {
      Size = size ?? throw new System.ArgumentNullException(nameof(size));
      TotalMaxSizeProperty = new TotalMaxSizeProperty(size);
      Properties = new ISpecParam[] { TotalMaxSizeProperty };
    }

    public override void Validate(NAConfigurator naConfigurator)
    {
      int totalSize = 0;
      foreach (IOConfigurator ioConfigurator in naConfigurator.IOConfigurators)
      {
        SolmetorIO io = ioConfigurator.IO;
        int inputSize = io.InputLength;
        int outputSize = io.OutputLength;
        totalSize += inputSize + outputSize;

        if (totalSize > Size.Size)
          ioConfigurator.ValidationError |= IOValidationCodes.MaxIOSizeExceeded;

        // With an EachSlotValue limit the total resets per module: a limit of 16 with modules of
        // 8+4 and 6+6 gives totals 12 and 12 instead of 12 and 24.
        if (Size is EachSlotValue)
          totalSize = 0;
      }
    }
  }
}
