/*
 * Holds separate input and output maximum sizes and flags IO configurators whose data goes past
 * them. Validate keeps running input and output sums in configurator order. It ORs
 * MaxInputSizeExceeded or MaxOutputSizeExceeded into each configurator at which a sum is above its
 * limit.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
  public class IOMaxSize : MaxDataSize
  {
    public ISizeValue Input { get; }
    public ISizeValue Output { get; }
    [JsonIgnore]
    public InputMaxSizeProperty InputMaxSizeProperty { get; }
    [JsonIgnore]
    public OutputMaxSizeProperty OutputMaxSizeProperty { get; }

    public IOMaxSize(ISizeValue input, ISizeValue output) : base(LanguageManager.This.UI["Model.NA.Property.MaxDataSize.Type.IO"])
    {
      Input = input ?? throw new System.ArgumentNullException(nameof(input));
      Output = output ?? throw new System.ArgumentNullException(nameof(output));
      InputMaxSizeProperty = new InputMaxSizeProperty(Input);
      OutputMaxSizeProperty = new OutputMaxSizeProperty(Output);
      Properties = new ISpecParam[] { InputMaxSizeProperty, OutputMaxSizeProperty };
    }

    public override void Validate(NAConfigurator naConfigurator)
    {
      int inputSize = 0;
      int outputSize = 0;
      foreach (IOConfigurator ioConfigurator in naConfigurator.IOConfigurators)
      {
        SolmetorIO io = ioConfigurator.IO;
        inputSize += io.InputLength;
        outputSize += io.OutputLength;
        // The sum includes the current configurator, so with an input limit of 16 and inputs of 8,
        // 8 and 4 the sums are 8, 16 and 20, and only the third is flagged.
        if (inputSize > Input.Size)
          ioConfigurator.ValidationError |= IOValidationCodes.MaxInputSizeExceeded;

        if (outputSize > Output.Size)
          ioConfigurator.ValidationError |= IOValidationCodes.MaxOutputSizeExceeded;

        // An EachSlotValue limit applies per module, so that side's sum resets; the input and
        // output sides reset independently of each other.
        if (Input is EachSlotValue)
          inputSize = 0;
        if (Output is EachSlotValue)
          outputSize = 0;
      }
    }
  }
}
