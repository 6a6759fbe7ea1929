using System.Linq;
using System.Windows;

using IOGuide2.Core.Services;

namespace IOGuide2.View.Windows
{
    public partial class SplashWindow : Window, IDialog
    {
        public SplashWindow()
        {
            this.InitializeComponent();
            this.Owner = Application.Current?.Windows?
                .OfType<Window>()?.SingleOrDefault(x => x.IsActive);
        }
    }
}
