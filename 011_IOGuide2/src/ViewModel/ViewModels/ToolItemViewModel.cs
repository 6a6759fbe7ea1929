/*
 * Holds the name and executable path of one external tool while it is being added or edited in a
 * small dialog. IsValid is recomputed from both fields, and a change notice for it is raised
 * whenever either field changes. OK closes the dialog only when the name passes the
 * SolutionManager name check. The path can be chosen with a file picker limited to .exe files.
 */
using IOGuide2.Core.Commands;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Utilities;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace IOGuide2.ViewModel.ViewModels
{
    internal class ToolItemViewModel : DialogViewModel
    {
        public const string FILE_FILTER = "Executable File (*.exe)|*.exe";

        private string _toolName;
        private string _toolPath;

        public bool IsValid => !string.IsNullOrEmpty(ToolName) && !string.IsNullOrEmpty(ToolPath);

        public string ToolName
        {
            get => _toolName;
            set
            {
                // IsValid is announced only when Set reports a real change, so assigning the same
                // value raises nothing.
                if (Set(ref _toolName, value))
                {
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public string ToolPath
        {
            get => _toolPath;
            set
            {
                if (Set(ref _toolPath, value))
                {
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public ICommand OKCommand { get; }

        #region Inherited from DialogViewModel
        public override double Width { get; set; } = 500d;
        public override double Height { get; set; } = 200d;
        #endregion

        public ToolItemViewModel()
            : base(null)
        {
            MinWidth = Width;
            MinHeight = Height;

            WindowStyle = WindowStyle.ToolWindow;

            OKCommand = new RelayCommand(OnOKExecuted);
        }

        private void OnOKExecuted(object obj)
        {
            try
            {
                // Only the name is checked here. A failed check throws SolmetorException, which is
                // shown in a message box and leaves the dialog open.
                SolutionManager.This.ValidateName(ToolName);
                SetDialogResult(true);
            }
            catch (SolmetorException ex)
            {
                _ = MessageBoxUtility.Show(ex, MessageBoxButton.OK);
            }
        }

        public void OnPathButtonClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                FileName = !string.IsNullOrEmpty(ToolPath) ? Path.GetFileName(ToolPath) : string.Empty,
                InitialDirectory = File.Exists(ToolPath) ? Path.GetDirectoryName(ToolPath) : PathUtility.ToolDirectory,
                Filter = FILE_FILTER
            };

            if (dialog.ShowDialog() == true)
            {
                ToolPath = dialog.FileName;
            }
        }
    }
}
