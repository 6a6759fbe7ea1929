/*
 * The kind of process named in ProcessCommandLine; IOGuide2 is its default there.
 */
namespace IOGuide2.Core.Models
{
    public enum ProcessType
    {
        IOGuide2,
        UserManual,
        Specification
    }
}
