/*
 * Device type groups spaced 0x1000 apart; no member uses 0x6000.
 */
namespace IOGuide2.Core.Models
{
    public enum IODeviceType
    {
        DI = 0x1000,
        DO = 0x2000,
        AI = 0x3000,
        AO = 0x4000,
        Special = 0x5000,
        Power = 0x7000,
    }
}
