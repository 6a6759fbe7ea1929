/*
 * Explorer pane that lists IO series categories from the product service and offers an "add to NA"
 * command, which puts a clone of the chosen IO module into the currently selected NA. It listens
 * on the MvvmLight messenger for SelectedNAUpdateMessage and keeps that NA's series category in
 * NASeriesCategory. CanExecuteAdd compares the selected module's category against this value, so
 * only IO modules that match the selected NA's series can be added.
 */
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Messages;

namespace IOGuide2.ViewModel.ViewModels
{
    public class IOExplorerViewModel : ModuleExplorerViewModel
    {
        #region Properties

        /// <summary>
        /// This is null until the first SelectedNAUpdateMessage arrives, and again whenever a
        /// message, its NA or the NA's repository value is null.
        /// </summary>
        private NASeriesCategory _naSeriesCategory;    
        public NASeriesCategory NASeriesCategory
        {
            get => _naSeriesCategory;
            private set => Set(ref _naSeriesCategory, value);
        }

        #endregion

        #region Commands

        public override GestureCommand AddCommand { get; }

        #endregion

        #region Constructor

        public IOExplorerViewModel(IProductService productService) : base(productService, "ModuleExplorerPane", LanguageManager.This.UI["View.IOExplorer.Title"], "IOExplorerIcon", "IOExplorer")
        {
            Messenger.Default.Register<SelectedNAUpdateMessage>(this, OnSelectedNAChanged);
            PlaceHolder = LanguageManager.This.UI["Common.Text.SearchIO"];      
            ItemsSource = _productService.IOSeriesRepository.Categories;

            AddCommand = new GestureCommand("View.IOExplorer.ContextMenu.AddToNA", OnAddExecuted, CanExecuteAdd)
            {
                Icon = AppManager.This.GetImageResource("AddIOIcon")
            };
        }

        #endregion

        #region Methods

        private void OnSelectedNAChanged(SelectedNAUpdateMessage message)
        {
            // Null-conditional access turns any missing link in the chain into a null category
            // instead of throwing.
            NASeriesCategory = message?.NA?.RepositoryValue?.NASeriesCategory;
        }

        protected override void OnAddExecuted(object obj)
        {
            if (SolutionManager.This.SelectedNA is SolmetorNA na)
            {
                if (obj is SolmetorIO io)
                {
                    // A clone is handed to SolutionManager rather than the explorer's own item
                    // object. Nothing happens when no NA is selected or the parameter is not a
                    // SolmetorIO.
                    SolutionManager.This.AddIO(na, io.Clone(), true);
                }
            }
        }

        protected override bool CanExecuteAdd()
        {
            // The checks run in this order so that SelectedNA is known to be non-null before
            // IsCommunicating is read.
            if (SelectedModule == null)
                return false;

            if (SolutionManager.This.SelectedNA == null)
                return false;

            if (SolutionManager.This.SelectedNA.IsCommunicating)
                return false;

            // This rejects IO modules whose series category differs from the one last received by
            // OnSelectedNAChanged.
            if (SelectedModule.RepositoryValue.NASeriesCategory != NASeriesCategory)
                return false;

            return true;
        }

        #endregion
    }
}
