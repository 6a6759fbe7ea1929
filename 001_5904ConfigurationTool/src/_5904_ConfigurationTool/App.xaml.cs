using System.Windows;

namespace _5904_ConfigurationTool
{
    public partial class App : Application
    {
    }
}
