/*
 * Keys for UI texts such as labels, settings and the synchronizing or monitoring status.
 */
namespace IOGuide2.Core.Models
{
    public enum UIMessageCode
    {
        Model,
        Name,
        Settings,
        Property,
        LogSetting,
        LogLevelSettings,
        Description,
        View,
        TextBlock,
        StatusBar,
        Synchronizing,
        Monitoring,
    }
}
