/*
 * Defines named size properties for adapter limits: two ISizeValue holders labelled with fixed
 * texts, and a string property for a data size type that lists its items as children.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class RXRYSizeProperty : IOMaxSizeProperty
{
    public RXRYSizeProperty(ISizeValue sizeValue) : base("RX/RY", sizeValue)
    {
    }
}

public class RWrRWwSizeProperty : IOMaxSizeProperty
{
    public RWrRWwSizeProperty(ISizeValue sizeValue) : base("RWr/RWw", sizeValue)
    {
    }
}

public class MaxDataSizeProperty : StringSpecParam
{
    public MaxDataSizeProperty(IMaxDataSize maxDataSize) : base(SingletonBase<LanguageManager>.This.UI["Model.NA.Property.MaxDataSize.Name"], maxDataSize.Type)
    {
        // Each item of maxDataSize.Properties becomes a child, in enumeration order.
        foreach (var s in maxDataSize.Properties)
        {
            Children.Add(s);
        }
    }
}
