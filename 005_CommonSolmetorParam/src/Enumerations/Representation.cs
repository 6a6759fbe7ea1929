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
        Command
    }
}
