/*
 * Two data size modes: Total or EachSlot.
 */
namespace IOGuide2.Core.Models
{
    public enum NADataSizeType
    {
        Total,
        EachSlot
    }
}
