/*
 * Limits the total object count across all IO configurators and flags each configurator at which
 * the running total goes past that limit. Lengths are taken in bits. DI and DO add their bit
 * counts directly, AI and AO add the word length ParamUtility.GetWordLength computes from those
 * bits, and any other device type adds nothing.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public class ObjectMaxSize : MaxDataSize
  {
    public TotalValue Objects { get; }
    [JsonIgnore]
    public ObjectMaxSizeProperty ObjectMaxSizeProperty { get; }

    public ObjectMaxSize(TotalValue objects) : base(LanguageManager.This.UI["Model.NA.Property.MaxDataSize.Type.Object"])
    {
      Objects = objects ?? throw new System.ArgumentNullException(nameof(objects));
      ObjectMaxSizeProperty = new ObjectMaxSizeProperty(Objects);
      Properties = new ISpecParam[] { ObjectMaxSizeProperty };
    }

    public override void Validate(NAConfigurator naConfigurator)
    {
      int totalSize = 0;
      foreach (IOConfigurator ioConfigurator in naConfigurator.IOConfigurators)
      {
        SolmetorIO io = ioConfigurator.IO;
        int inputBitSize = io.InputLength * 8;
        int outputBitSize = io.OutputLength * 8;
        switch (io.Type)
        {
          case IODeviceType.DI:
          case IODeviceType.DO:
            totalSize += inputBitSize;
            totalSize += outputBitSize;
            break;
          case IODeviceType.AI:
          case IODeviceType.AO:
            totalSize += ParamUtility.GetWordLength(inputBitSize);
            totalSize += ParamUtility.GetWordLength(outputBitSize);
            break;
        }

        // The total is never reset between configurators, unlike the EachSlotValue handling in the
        // other limits.
        if (totalSize > Objects.Size)
          ioConfigurator.ValidationError |= IOValidationCodes.MaxIOSizeExceeded;
      }
    }
  }
}
