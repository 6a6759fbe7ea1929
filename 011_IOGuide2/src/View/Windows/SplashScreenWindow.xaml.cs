using System.Windows;

namespace IOGuide2.View.Windows
{
    /// <summary>
    /// The window shown while the program loads its settings, catalog, images and views.
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }
    }
}
