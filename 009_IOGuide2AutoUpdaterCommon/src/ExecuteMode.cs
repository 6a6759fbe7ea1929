/*
 * Names the two modes an updater run can execute in.
 */
namespace IOGuide2.AutoUpdater.Common
{
    public enum ExecuteMode
    {
        ReleaseNote,
        Update
    }
}
