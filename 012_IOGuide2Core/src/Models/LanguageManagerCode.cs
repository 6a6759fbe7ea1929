/*
 * Internal error codes for language loading and import, indexes 0 and 1.
 */
namespace IOGuide2.Core.Models
{
    internal enum LanguageManagerCode : uint
    {
        LoadFailed = (uint)MessageLevel.Error | 0x0000U,
        ImportFailed= (uint)MessageLevel.Error | 0x0001U,
    }
}
