/*
 * Holds the CCLink maximum data sizes, one limit called RXRY and one called RWrRWw, and flags IO
 * configurators that exceed them. The constructor wraps each limit in a property object and
 * exposes both through Properties. Validate walks the configurators in list order, keeps running
 * sums per device type, and ORs error codes into each configurator's ValidationError.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public class CCLinkMaxSize : MaxDataSize
  {
    public ISizeValue RXRY { get; }
    public ISizeValue RWrRWw { get; }
    [JsonIgnore]
    public RXRYSizeProperty RXRYSizeProperty { get; }
    [JsonIgnore]
    public RWrRWwSizeProperty RWrRWwSizeProperty { get; }

    public CCLinkMaxSize(ISizeValue rxry, ISizeValue rwrrww) : base(LanguageManager.This.UI["Model.NA.Property.MaxDataSize.Type.CCLink"])
    {
      RXRY = rxry ?? throw new System.ArgumentNullException(nameof(rxry));
      RWrRWw = rwrrww ?? throw new System.ArgumentNullException(nameof(rwrrww));
      RXRYSizeProperty = new RXRYSizeProperty(RXRY);
      RWrRWwSizeProperty = new RWrRWwSizeProperty(RWrRWw);
      Properties = new ISpecParam[] { RXRYSizeProperty, RWrRWwSizeProperty };
    }

    public override void Validate(NAConfigurator naConfigurator)
    {
      // di and @do are checked against RXRY, ai and ao against RWrRWw; Special devices add to ai
      // and ao, and any other type adds nothing.
      int di = 0, @do = 0, ai = 0, ao = 0;
      foreach (IOConfigurator ioConfigurator in naConfigurator.IOConfigurators)
      {
        SolmetorIO io = ioConfigurator.IO;
        int inputSize = io.InputLength;
        int outSize = io.OutputLength;

        switch (io.Type)
        {
          case IODeviceType.DI:
            di += inputSize;
            break;
          case IODeviceType.DO:
            @do += outSize;
            break;
          case IODeviceType.AI:
            ai += inputSize;
            break;
          case IODeviceType.AO:
            ao += outSize;
            break;
          case IODeviceType.Special:
            ai += inputSize;
            ao += outSize;
            break;
        }

        // Each configurator is checked against totals that include itself, so with a limit of 64
        // and DI inputs of 32, 32 and 8 the sums are 32, 64 and 72, and only the third is flagged.
        Validate(ioConfigurator, di, @do, RXRY);
        // An EachSlotValue limit applies per module, so the totals are cleared after each check;
        // otherwise they keep accumulating over the whole list.
        if (RXRY is EachSlotValue)
        {
          di = @do = 0;
        }

        Validate(ioConfigurator, ai, ao, RWrRWw);
        if (RWrRWw is EachSlotValue)
        {
          ai = ao = 0;
        }
      }
    }

    private void Validate(IOConfigurator ioConfigurator, int inputSize, int outputSize, ISizeValue maxSize)
    {
      // Flags are only ORed in and never cleared here, so earlier validation codes on the
      // configurator stay set.
      if (inputSize > maxSize.Size)
        ioConfigurator.ValidationError |= IOValidationCodes.MaxInputSizeExceeded;

      if (outputSize > maxSize.Size)
        ioConfigurator.ValidationError |= IOValidationCodes.MaxOutputSizeExceeded;
    }
  }
}
