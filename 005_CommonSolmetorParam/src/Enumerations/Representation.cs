namespace Common.SolmetorParam.Enumerations
{
    // 顯示類型
    public enum Representation
    {
        TextBox,
        ComboBox,
        IpAddress,
        ByteArray,
        RTC,
        FontSelector,
        Command,
        Action,
        ActionRead,
        ActionWrite,
        Dropdown = ComboBox,
        ReadWrite_Combobox = ComboBox,
        Enumeration = ComboBox,
        Enum = ComboBox,
        COMBO = ComboBox,
        EnumUI = ComboBox,
        HexaDecimal = ComboBox,
        FolderBrowsable = Command
    }
}
