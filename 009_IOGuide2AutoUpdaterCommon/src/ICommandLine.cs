/*
 * Declares ToString, which every object already has, as the command-line text.
 */
namespace IOGuide2.AutoUpdater.Common
{
    public interface ICommandLine
    {
        string ToString();
    }
}
