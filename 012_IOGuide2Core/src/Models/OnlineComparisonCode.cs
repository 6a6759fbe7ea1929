/*
 * Online comparison codes: Matched is Info, Canceled is a Warning, and the three failures are
 * Error with indexes 0 to 2.
 */
namespace IOGuide2.Core.Models
{
    public enum OnlineComparisonCode : uint
    {
        Matched = (uint)MessageLevel.Info | 0x0000U,
        Canceled = (uint)MessageLevel.Warning | 0x0000U,
        Failed = (uint)MessageLevel.Error | 0x0000U,
        ParameterMismatch = (uint)MessageLevel.Error | 0x0001U,
        ConfigurationMismatch = (uint)MessageLevel.Error | 0x0002U,
    }
}
