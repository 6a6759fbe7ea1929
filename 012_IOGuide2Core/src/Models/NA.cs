/*
 * Names NA limits: expansion count, current for I/O, and input and output maximum sizes.
 */
namespace IOGuide2.Core.Models
{
    public enum NA
    {
        MaxExpansion,
        CurrentForIO,
        InputMaxSize,
        OutputMaxSize,
    }
}
