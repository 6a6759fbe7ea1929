/*
 * Editable dropdown property choosing between the Set and Reset values of PrimaryPowerSetting. It
 * carries manual link attributes for two languages.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.Enumerations;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models;

[ManualHyperlink("ko-KR", "전원 이중화 구성")]
[ManualHyperlink("en-US", "Power Redundancy Configuration")]
public class PrimaryPowerSettingProperty : SpecParam<PrimaryPowerSetting>
{
    /// <summary>
    /// One set shared by all instances; each entry's label is the enum member's own name.
    /// </summary>
    private static readonly EnumSet<PrimaryPowerSetting> s_powerSettingEnumSet = new EnumSet<PrimaryPowerSetting>
    {
        { PrimaryPowerSetting.Set, nameof(PrimaryPowerSetting.Set) },
        { PrimaryPowerSetting.Reset, nameof(PrimaryPowerSetting.Reset) },
    };

    /// <summary>
    /// Length is the byte size of the enum's underlying integer type; for an int-based enum this is
    /// 4.
    /// </summary>
    public override int Length => System.Runtime.InteropServices.Marshal.SizeOf(System.Enum.GetUnderlyingType(typeof(PrimaryPowerSetting)));

    public PrimaryPowerSettingProperty(PrimaryPowerSetting value) : base(SingletonBase<LanguageManager>.This?.UI?["Model.IO.Property.PrimaryPowerSetting.Name"], value)
    {
        IsEditable = true;
        EnumSet = s_powerSettingEnumSet;
        Representation = Representation.Dropdown;
        Description = SingletonBase<LanguageManager>.This?.UI?["Model.IO.Property.PrimaryPowerSetting.Description"];
    }
}
