/*
 * Holds shared name constants and a fatal-error routine that shows a blocking stop dialog titled
 * with the calling assembly's name, then ends the process.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace IOGuide2.AppResources
{
    public static class AppResource
    {
        public const string APP_NAME               = "IOGuide2";
        public const string AUTO_UPDATER_APP_NAME  = "AutoUpdater";

        public const string APP_FOLDER_NAME          = "App";
        public const string DATA_FOLDFER_NAME        = "Data";
        public const string DATA_VERSION_FILE_NAME   = "Version";

        /// <summary>
        /// Without this, inlining could make GetCallingAssembly report the caller's caller, giving
        /// the dialog the wrong title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CriticalError(string errorMessage, Exception exception)
        {
           
            Assembly callingAssembly = Assembly.GetCallingAssembly();

            MessageBox.Show(
                errorMessage,
                $"{callingAssembly.GetName().Name} Critical Error",
                MessageBoxButton.OK,
                MessageBoxImage.Stop
            );

            // Runs only after the user closes the modal dialog, then terminates the process at
            // once.
            Environment.FailFast(errorMessage, exception);
        }
    }
}
