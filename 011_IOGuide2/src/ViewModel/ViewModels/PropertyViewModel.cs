/*
 * Property dialog for a project, NA or IO model, built around a property tree model that holds the
 * parameters. The second constructor picks the tree model type from the model's runtime type and
 * passes it to the main one, which takes Model and IsEditable from the tree. OK applies the tree's
 * changes and closes with true unless applying reports failure; Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Commands;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;

namespace IOGuide2.ViewModel.ViewModels
{
    [ManualHyperlink("ko-KR", "프로퍼티")]
    [ManualHyperlink("en-US", "Properties")]
    internal class PropertyViewModel : DialogViewModel
    {
        private IPropertyTreeModel _treeModel;

        private Common.SolmetorParam.IParam _selectedParam;

        public override double Width { get; set; } = 800;

        public override double Height { get; set; } = 450;

        public string Name { get; }

        public ISolmetorModel Model { get; }

        public bool IsModule => Model is ISolmetorModule;

        public bool IsEditable { get; }

        public IPropertyTreeModel TreeModel
        {
            get { return _treeModel; }
            private set => Set(ref _treeModel, value);
        }

        public Common.SolmetorParam.IParam SelectedParam
        {
            get { return _selectedParam; }
            set => Set(ref _selectedParam, value);
        }

        public ICommand SpecificationCommand { get; }

        public ICommand OnlineDocumentCommand { get; }

        public PropertyViewModel(IPropertyTreeModel treeModel)
            : base("PropertyIcon")
        {
            Title = LanguageManager.This.UI["View.Property.Title"];
            SpecificationCommand = new RelayCommand(CommandsManager.This.OnSpecificationExecuted);
            // Enabled only when the model is a module that has an online document.
            OnlineDocumentCommand = new RelayCommand(CommandsManager.This.OnOnlineDocumentExecuted, () =>
            {
                return (Model as ISolmetorModule)?.HasOnlineDoc ?? false;
            });
            // Must come before Model and Name, which read from the tree; a null tree throws here,
            // which is also what the second constructor leads to for any model other than a
            // project, NA or IO.
            TreeModel = treeModel ?? throw new ArgumentNullException(nameof(treeModel));
            Model = TreeModel.Model;
            IsEditable = TreeModel.IsEditable;
            // A read-only NA shows its Name; every other case shows DisplayName.
            if ((Model is SolmetorNA na) && (IsEditable == false))
            {
                Name = na.Name;
            }
            else
            {
                Name = Model.DisplayName;
            }
        }

        public PropertyViewModel(ISolmetorModel model, bool isEditable)
            : this(CreateTreeModelFrom(model, isEditable))
        { }

        private static IPropertyTreeModel CreateTreeModelFrom(object model, bool isEditable)
        {
            if (model is Project prj)
            {
                return new ProjectPropertyTreeModel(prj, isEditable);
            }
            else if (model is SolmetorNA na)
            {
                // The same isEditable value goes to both boolean arguments, as for IO below.
                return new NAPropertyTreeModel(na, isEditable, isEditable);
            }
            else if (model is SolmetorIO io)
            {
                return new IOPropertyTreeModel(io, isEditable, isEditable);
            }

            return null;
        }

        public void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only an explicit false from ApplyChanges keeps the dialog open; true closes it
                // with a true result.
                if (TreeModel?.ApplyChanges() == false)
                {
                    return;
                }

                SetDialogResult(true);
            }
            catch (Exception ex)
            {
                // A failing apply is logged and shown, and the dialog stays open.
                LogService.This.AddLog(ex, false);
                MessageBoxUtility.Show(ex, MessageBoxButton.OK);
            }
        }

        public void OnCancel(object sender, RoutedEventArgs e)
        {
            SetDialogResult(false);
        }
    }
}
