/*
 * Process exit codes: zero for success, minus one for failure.
 */
namespace IOGuide2.AutoUpdater.Common
{
    public static class ExitCodes
    {
        public const int ERROR = -1;
        public const int NO_ERROR = 0;
    }
}
