/*
 * Splash window that attaches to the window active at creation and hands its Loaded event to
 * OnWindowLoaded on the DataContext.
 */
using System.Linq;
using System.Windows;

using IOGuide2.Core.Services;

namespace IOGuide2.View.Windows
{
    public partial class SplashWindow : DialogWindowBase
    {
        public SplashWindow()
        {
            this.InitializeComponent();
            // Owner stays null when no window is active, so the splash then has no owner.
            this.Owner = Application.Current?.Windows?
                .OfType<Window>()?.SingleOrDefault(x => x.IsActive);
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((dynamic)this.DataContext).OnWindowLoaded();
    }
}
