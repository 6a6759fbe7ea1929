/*
 * Names the two kinds of update: application and data.
 */
namespace IOGuide2.AutoUpdater.Common.Model
{
    public enum UpdateType
    {
        App,
        Data
    }
}
