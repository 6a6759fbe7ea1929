/*
 * A splash window that, when created, takes the active application window as its owner.
 */
using System.Linq;
using System.Windows;

using IOGuide2.Core.Services;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// Interaction logic for TimeoutSplashWindow.xaml
    /// </summary>
    public partial class TimeoutSplashWindow : Window, IDialog
    {
        public TimeoutSplashWindow()
        {
            InitializeComponent();

            // SingleOrDefault throws if more than one window reports itself active; with none
            // active, Owner stays null.
            Owner = Application.Current?.Windows?.OfType<Window>()?.SingleOrDefault(x => x.IsActive);
        }
    }
}
