using System.Windows;

namespace Register_Configuration
{
    public partial class App : Application
    {
    }
}
