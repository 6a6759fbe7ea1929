/*
 * Integer property showing an object count limit taken from totalValue.Size. It is displayed with
 * a localized unit word appended.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

public class ObjectMaxSizeProperty : IntSpecParam
{
    public ObjectMaxSizeProperty(TotalValue totalValue) : base(SingletonBase<LanguageManager>.This.UI["Model.NA.Property.ObjectMaxSize.Name"], totalValue.Size)
    {
        Converter = new ValueToUnitStringConverter(SingletonBase<LanguageManager>.This.UI["Common.Text.Objects"], true);
        Description = SingletonBase<LanguageManager>.This.UI["Model.NA.Property.ObjectMaxSize.Description"];
    }
}
