/*
 * Rename dialog that starts with the new name equal to the current one and closes with true only
 * when the solution manager's name validation passes.
 */
using System.Windows;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Utilities;

namespace IOGuide2.ViewModel.ViewModels
{
    internal class RenameViewModel : DialogViewModel
    {
        private string _newName;

        public override double Width { get; set; } = 350;

        public override double Height { get; set; } = 160;

        public string CurrentName { get; private set; }

        public string NewName
        {
            get { return _newName; }
            set => Set(ref _newName, value);
        }

        public RenameViewModel(string currentName)
            : base("RenameIcon")
        {
            CurrentName = currentName;
            NewName = currentName;
            Title = LanguageManager.This.UI["View.Rename.Title"];
            // The initial size also becomes the minimum, so the dialog can grow but not shrink
            // below 350 by 160.
            MinWidth = Width;
            MinHeight = Height;
        }

        public void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A bad name is reported by a thrown SolmetorException; its message is shown and
                // the dialog stays open for another try.
                SolutionManager.This.ValidateName(NewName);
                SetDialogResult(true);
            }
            catch (SolmetorException ex)
            {
                MessageBoxUtility.Show(ex, MessageBoxButton.OK);
            }
        }
    }
}
