/*
 * Flag set of NA validation problems. MaxPowerExceeded and PowerConfigurationError are tagged
 * Warning. PowerConfigurationError also carries manual links for Korean and English.
 */
using IOGuide2.Core.Attributes;
using System;

namespace IOGuide2.Core.Models
{
    [Flags]
    public enum NAValidationCodes : uint
    {
        Valid = 0x0000U,
        [ValidationSeverity(ValidationLevel.Warning)]
        MaxPowerExceeded = 0x0001U,
        IOValidationError = 0x0002U,
        IOPowerSupplyRequired = 0x0004U,
        [ValidationSeverity(ValidationLevel.Warning)]
        [ManualHyperlink("ko-KR", "전원 모듈 구성")]
        [ManualHyperlink("en-US", "Power Module Configuration")]
        PowerConfigurationError = 0x0008U,
        DuplicateCommBus = 0x0010U,
        InvalidSerialSettings = 0x0020U,
    }
}
