/*
 * Anything that can write itself out as a string.
 */
namespace IOGuide2.AutoUpdater.Common.Model
{
    public interface IManifest
    {
        string Serialize();
    }
}
