/*
 * Describes one parameter's offset, size, unit, channel type and value conversion through get-only
 * properties. The JsonObject attribute with IsReference false makes Json.NET write it as a plain
 * object, not a reference.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Localizes;
using Common.SolmetorParam.OptionCollections;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models;

[JsonObject(IsReference = false)]
public class ParamInfo : ObservableObject, ILocalizable
{
    public string Unit { get; }
    public int ByteOffset { get; }
    public string ChannelType { get; }
    public IConverter Converter { get; }
    public VariableSize VariableSize { get; }
    public LocalizeTable LocalizeTable { get; }
    public ConversionCollection Conversions { get; }

    public ParamInfo(string channelType, string unit, int byteOffset, VariableSize variableSize, IConverter converter, ConversionCollection conversions)
    {
        Unit = unit;
        Converter = converter;
        ByteOffset = byteOffset;
        ChannelType = channelType;
        VariableSize = variableSize;
        Conversions = conversions;
    }

    /// <summary>
    /// Localizes the conversion list and the converter when they are present. A converter that does
    /// not implement ILocalizable is left unchanged.
    /// </summary>
    public void Localize(ILocalizeConverter converter)
    {
        Conversions?.Localize(converter);
        (Converter as ILocalizable)?.Localize(converter);
    }
}
