/*
 * Keeps one static, settable main-window reference for any code to read.
 */
using SelriLio;

namespace SelriLio
{
    public static class PublicVar
    {
        /// <summary>
        /// Stays null until some code assigns it.
        /// </summary>
        public static GT5758_CONFIG_PROGRAM.MainWindow MainWindow { get; set; }
    }
}
