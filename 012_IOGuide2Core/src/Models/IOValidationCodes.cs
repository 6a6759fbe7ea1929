/*
 * Flag set of IO configuration problems, one bit each so that several can combine. Only
 * MaxPowerExceeded is tagged Warning.
 */
using IOGuide2.Core.Attributes;
using System;

namespace IOGuide2.Core.Models
{
    [Flags]
    public enum IOValidationCodes : uint
    {
        /// <summary>
        /// Zero means no problem bit is set.
        /// </summary>
        Valid = 0x0000U,

        [ValidationSeverity(ValidationLevel.Warning)]
        MaxPowerExceeded = 0x0001U,
        MaxIOExpansionExceeded = 0x0002U,
        MaxIOSizeExceeded = 0x0004U,
        MaxInputSizeExceeded = 0x0008U,
        MaxOutputSizeExceeded = 0x0010U,
        InvalidFirstDistributor = 0x0020U,
        InvalidFieldPowerAction = 0x0040U,
        UnexpectedIO = 0x0080U,
    }
}
