/*
 * Holds window state for a user manual viewer. Width and height go straight to their own settings
 * store, while the bookmark lives in memory and notifies bindings each time it is set.
 */
namespace IOGuide2.ViewModel.WindowViewModels
{
    public class UserManualViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _bookmark;
        /// <summary>
        /// Static, so one file path is shared by every instance.
        /// </summary>
        public static string UserManualFile { get; set; }
        public string Title { get; internal set; }
        public double Width
        {
            get { return Properties.UserManualSettings.Default.WindowWidth; }
            set { Properties.UserManualSettings.Default.WindowWidth = value; }
        }
        public double Height
        {
            get { return Properties.UserManualSettings.Default.WindowHeight; }
            set { Properties.UserManualSettings.Default.WindowHeight = value; }
        }

        public string Bookmark
        {
            get { return _bookmark; }
            set
            {
                _bookmark = value;
                RaisePropertyChanged(nameof(Bookmark));
            }
        }
    }
}
