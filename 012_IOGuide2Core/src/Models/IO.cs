/*
 * Names I/O quantities; FieldPower is its only member.
 */
namespace IOGuide2.Core.Models
{
    public enum IO
    {
        FieldPower,
    }
}
