/*
 * Test-only stand-ins for the WPF window that 001's XmlParser fills, since Mono has no WPF: the
 * window is reduced to its ViewModel, the view model to the members the parser writes, GridLength to
 * what IOData uses, and MessageBox keeps the text it shows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _5904_ConfigurationTool
{
    public class MainWindow
    {
        public MainWindow_ViewModel ViewModel { get; set; } = new MainWindow_ViewModel();
    }

    public class MainWindow_ViewModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int SettingLength { get; set; }
        public ObservableCollection<IOData> IODatas { get; set; } = new ObservableCollection<IOData>();
        public Dictionary<string, Dictionary<int, Dictionary<int, string>>> EnumDictionary { get; set; }
    }
}

namespace System.Windows
{
    public struct GridLength
    {
        public GridLength(double value) { }
        public static GridLength Auto { get { return new GridLength(); } }
    }

    public static class MessageBox
    {
        public static string LastText;

        public static void Show(string text)
        {
            LastText = text;
        }
    }
}
