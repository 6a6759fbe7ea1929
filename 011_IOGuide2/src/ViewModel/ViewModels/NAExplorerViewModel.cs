/*
 * Explorer pane that lists NA series categories from the product service and offers an "add to
 * project" command. OnAddExecuted puts a clone of the NA passed as the command parameter into the
 * project currently selected in SolutionManager. CanExecuteAdd allows this only when a module is
 * selected and that project exists and is not communicating.
 */
using IOGuide2.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    public class NAExplorerViewModel : ModuleExplorerViewModel
    {
        #region Commands

        public override GestureCommand AddCommand { get; }

        #endregion

        #region Constructor

        public NAExplorerViewModel(IProductService productService) : base(productService, "ModuleExplorerPane", LanguageManager.This.UI["View.NAExplorer.Title"], "NAExplorerIcon", "NAExplorer")
        {
            PlaceHolder = LanguageManager.This.UI["Common.Text.SearchNA"];
            ItemsSource = productService.NASeriesRepository.Categories;

            AddCommand = new GestureCommand("View.NAExplorer.ContextMenu.AddToProject", OnAddExecuted, CanExecuteAdd)
            {
                Icon = AppManager.This.GetImageResource("AddNAIcon")
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing happens when no project is selected or the parameter is not a SolmetorNA.
        /// CanExecuteAdd looks at SelectedModule rather than this parameter, so the two are checked
        /// separately.
        /// </summary>
        protected override void OnAddExecuted(object obj)
        {
            if (SolutionManager.This.SelectedProject is Project project)
            {
                if (obj is SolmetorNA na)
                {
                    SolutionManager.This.AddNA(project, na.Clone(), true);
                }
            }
        }

        /// <summary>
        /// The project null check comes before IsCommunicating so the second check never reads a
        /// null project.
        /// </summary>
        protected override bool CanExecuteAdd()
        {
            if (SelectedModule == null)
                return false;

            if (SolutionManager.This.SelectedProject == null)
                return false;

            if (SolutionManager.This.SelectedProject.IsCommunicating)
                return false;

            return true;
        }

        #endregion
    }
}
