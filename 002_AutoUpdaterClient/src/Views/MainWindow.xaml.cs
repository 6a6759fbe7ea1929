/*
 * The progress window; App gives it a MainWindowViewModel as DataContext.
 */
namespace AutoUpdater.Client.Views
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
