/*
 * Names application settings; Language is its only member.
 */
namespace IOGuide2.Core.Models
{
    public enum AppSetting
    {
        Language,
    }
}
