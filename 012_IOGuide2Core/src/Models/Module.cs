/*
 * Names module quantities: ModuleSize and IOPowerDissipation.
 */
namespace IOGuide2.Core.Models
{
    public enum Module
    {
        ModuleSize,
        IOPowerDissipation,
    }
}
