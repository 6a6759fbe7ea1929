/*
 * Error codes for parameter failures, numbered upward from NoCommInfo = 0, so ConvertFailed, which
 * Converter reports, is 4.
 */
namespace Common.SolmetorParam.Exceptions
{
    public enum ParameterCode : uint
    {
        NoCommInfo = 0,
        NoCommPort,
        NoStructEntryInfo,
        InvalidValue,
        ConvertFailed,
        GetValueFailed,
        SetValueFailed,
        GetOnlineValueFailed,
        SetOnlineValueFailed,
        GetProjectValueFailed,
        SetProjectValueFailed,
        ByteArrayLengthMismatch
    }
}
