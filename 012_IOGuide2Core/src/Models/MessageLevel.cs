/*
 * Level bits at the top of a uint. Shift 1 is skipped, so Warning is 0x40000000 and Error is
 * 0x80000000.
 */
namespace IOGuide2.Core.Models
{
    public enum MessageLevel : uint
    {
        Hide = 0x00000000U,
        Info = 0x10000000U << 0,    //Information
        Warning = 0x10000000U << 2, //Warning
        Error = 0x10000000U << 3,   //Error
    }
}
