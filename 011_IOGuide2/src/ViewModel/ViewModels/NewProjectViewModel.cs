/*
 * Collects a name and folder for a new project, proposes the default project folder from the
 * settings service, and closes with a true result only after the name passes validation and no
 * project already exists at the combined path.
 */
using CommonServiceLocator;
using IOGuide2.Core;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Utilities;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "새 프로젝트")]
    [ManualHyperlink("en-US", "New Project")]
    class NewProjectViewModel : DialogViewModel
    {
        readonly ISettingsService _settingsService;
        string _name;
        string _path;

        /// <summary>
        /// Both fields must be non-empty; each setter raises this flag again when its value
        /// changes.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Path);

        public string Name
        {
            get => _name;
            set
            {
                if (Set(ref _name, value))
                    RaisePropertyChanged(nameof(IsValid));
            }
        }
        public string Path
        {
            get => _path;
            set
            {
                if (Set(ref _path, value))
                    RaisePropertyChanged(nameof(IsValid));
            }
        }
        /// <summary>
        /// Combined from Path and Name by the Project helper each time it is read.
        /// </summary>
        public string FilePath => Project.GetProjectFullPath(Path, Name);

        public ICommand OKCommand { get; }

        /// <summary>
        /// Fixed starting size that the constructor also sets as the minimum window size.
        /// </summary>
        public override double Width { get; set; } = 500;
        public override double Height { get; set; } = 200;

        public NewProjectViewModel() : base("NewIcon")
        {
            _settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
            Path = _settingsService.Settings.DefaultProjectFolder;
            Title = Core.Models.SingletonBase<LanguageManager>.This.UI["View.NewProject.Title"];
            MinWidth = Width;
            MinHeight = Height;

            OKCommand = new RelayCommand(OnOKExecuted);
        }

        /// <summary>
        /// ValidateName signals a bad name with a SolmetorException, which the catch shows to the
        /// user. A path that is already in use shows ProjectAlreadyExists and leaves the dialog
        /// open.
        /// </summary>
        private void OnOKExecuted(object obj)
        {
            try
            {
                SingletonBase<SolutionManager>.This.ValidateName(Name);

                var filePath = FilePath;
                if (SingletonBase<SolutionManager>.This.IsProjectOverlapped(filePath))
                {
                    MessageBoxUtility.Show(SolutionManagerCode.ProjectAlreadyExists, MessageBoxButton.OK, filePath);
                    return;
                }

                SetDialogResult(true);
            }
            catch (SolmetorException ex)
            {
                MessageBoxUtility.Show(ex, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// An empty result from the folder dialog leaves the current Path unchanged.
        /// </summary>
        public void OnPathButtonClick(object sender, RoutedEventArgs e)
        {
            var path = SingletonBase<AppManager>.This.OpenFolderDialog(Title, Path);

            if (!string.IsNullOrEmpty(path))
                Path = path;
        }
    }
}
