/*
 * Test-only stand-ins for the WPF types that 014's XmlParser and MainWindow_ViewModel touch, since
 * Mono has no WPF: the window is reduced to its ViewModel, and MessageBox keeps the text it shows.
 */
namespace Register_Configuration
{
    public class MainWindow
    {
        public MainWindow_ViewModel ViewModel { get; set; }
    }
}

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }

    public static class MessageBox
    {
        public static string LastText;

        public static void Show(string text)
        {
            LastText = text;
        }
    }
}
