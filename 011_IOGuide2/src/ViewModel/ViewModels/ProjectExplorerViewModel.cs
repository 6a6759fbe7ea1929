/*
 * Project tree pane that keeps its selection in step with other views through two message kinds,
 * both sent on each tree selection change. When another sender's message arrives, it selects that
 * item with the matching send flag cleared, so the resulting selection change does not echo the
 * same message back. A click on the item that is already selected resends the sync message.
 * Shift+Up and Shift+Down reorder a selected IO or NA item through the solution manager.
 */
using System.Windows.Input;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IOGuide2.Managers;

namespace IOGuide2.ViewModel.ViewModels
{
    public class ProjectExplorerViewModel : ToolViewModelBase
    {
        #region Fields
        /// <summary>
        /// Both flags are true except while a received message of the matching kind is applied.
        /// </summary>
        private bool _notifySelectionSync = true;

        private bool _notifySelectedItemUpdate = true;
        #endregion

        #region Commands
        public ICommand ItemMouseClickCommand { get; }
        #endregion

        #region Constructors
        public ProjectExplorerViewModel()
            : base("ProjectExplorerPane", LanguageManager.This.UI["View.ProjectExplorer.Title"], "ProjectExplorerIcon", "ProjectExplorer")
        {
            ItemMouseClickCommand = new RelayCommand<ISolmetorModel>(OnItemMouseClickExecuted);
            Messenger.Default.Register<SelectionSyncMessage>(this, OnSelectionSyncReceived);
            Messenger.Default.Register<SelectedItemUpdateMessage>(this, OnSelectedItemUpdateReceived);
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// Clicking the item that is already selected changes no tree selection, so no selection
        /// event fires; this sends the sync message explicitly instead.
        /// </summary>
        private void OnItemMouseClickExecuted(ISolmetorModel model)
        {
            if (SolutionManager.This.SelectedItem == model)
            {
                Messenger.Default.Send(new SelectionSyncMessage(this, model));
            }
        }
        #endregion

        #region Event Handlers
        public void OnTreeViewSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (_notifySelectionSync)
            {
                // e.NewValue may be null or not a model; receivers here act only on ISolmetorModel
                // items.
                Messenger.Default.Send(new SelectionSyncMessage(this, e.NewValue));
            }

            if (_notifySelectedItemUpdate)
            {
                Messenger.Default.Send(new SelectedItemUpdateMessage(this, e.NewValue));
            }
        }

        public void OnPreviewKeyDown(object obj, System.Windows.Input.KeyEventArgs e)
        {
            // Left and Right are marked handled, so the tree does not act on them.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }

            
            // Shift+Up moves a selected IO or NA one place up; the key is marked handled even when
            // the selection is neither, so the tree selection does not move either.
            if( e.Key == Key.Up && (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if(SolutionManager.This.SelectedItem is SolmetorIO io)
                {
                    SolutionManager.This.MoveUp(io);
                }
                else if(SolutionManager.This.SelectedItem is SolmetorNA na)
                {
                    SolutionManager.This.MoveUp(na);
                }
                e.Handled = true;
            }

            // Mirror of the Shift+Up case, moving the item down.
            if (e.Key == Key.Down && (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (SolutionManager.This.SelectedItem is SolmetorIO io)
                {
                    SolutionManager.This.MoveDown(io);
                }
                else if (SolutionManager.This.SelectedItem is SolmetorNA na)
                {
                    SolutionManager.This.MoveDown(na);
                }
                e.Handled = true;
            }
        }
        #endregion

        #region  Helpers
        private void OnSelectionSyncReceived(SelectionSyncMessage message)
        {
            // Messages this instance sent itself are ignored.
            if (message.Sender != this)
            {
                if (message.Item is ISolmetorModel model)
                {
                    // If setting IsSelected raises the tree's selection change,
                    // OnTreeViewSelectedItemChanged sees the flag cleared and sends no sync
                    // message back; the update message is still sent.
                    _notifySelectionSync = false;
                    model.IsSelected = true;
                    _notifySelectionSync = true;
                }
            }
        }

        private void OnSelectedItemUpdateReceived(SelectedItemUpdateMessage message)
        {
            if (message.Sender != this)
            {
                if (message.Item is ISolmetorModel model)
                {
                    // Same guard as for sync messages: the selection change still sends a sync
                    // message, but no update message back.
                    _notifySelectedItemUpdate = false;
                    model.IsSelected = true;
                    _notifySelectedItemUpdate = true;
                }
            }
        }
        #endregion
    }
}
