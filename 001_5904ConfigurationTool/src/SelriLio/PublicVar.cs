/*
 * Holds a static main-window reference reachable from anywhere in the program.
 */
namespace SelriLio
{
    public static class PublicVar
    {
        public static _5904_ConfigurationTool.MainWindow MainWindow { get; set; }
    }
}
