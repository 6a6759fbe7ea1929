/*
 * Holds a static main-window reference reachable from anywhere in the program.
 */
namespace SelriLio
{
    public static class PublicVar
    {
        public static Register_Configuration.MainWindow MainWindow { get; set; }
    }
}
