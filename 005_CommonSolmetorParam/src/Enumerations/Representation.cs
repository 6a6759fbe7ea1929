/*
 * Display kind of a parameter. Aliases share values, so Dropdown, Enum and HexaDecimal equal
 * ComboBox (1), IpAddress follows as 2, and Action is Command plus one.
 */
namespace Common.SolmetorParam.Enumerations
{
    // 顯示類型
    public enum Representation
    {
        TextBox,
        ComboBox,
        Dropdown = ComboBox,
        ReadWrite_Combobox = ComboBox,
        Enumeration = ComboBox,
        Enum = ComboBox,
        COMBO = ComboBox,
        EnumUI = ComboBox,
        HexaDecimal = ComboBox,
        IpAddress,
        ByteArray,
        RTC,
        FontSelector,
        Command,
        FolderBrowsable = Command,
        Action,
        ActionRead,
        ActionWrite
    }
}
