/*
 * An ICommand that forwards Execute to a stored delegate and asks an optional predicate in
 * CanExecute. It raises no change events of its own; subscriptions go to WPF's CommandManager.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace IOGuide2.Core.Commands
{
    /// <summary>
    /// MVVM Command class
    /// </summary>
    public class RelayCommand : ObservableObject, ICommand
    {
        protected readonly Action<object> _execute;
        protected readonly Func<bool> _canExecute;

        /// <summary>
        /// Handlers attach to CommandManager.RequerySuggested, so CanExecute is re-queried whenever
        /// WPF suggests it, not when the predicate's inputs change.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public RelayCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command is always enabled.
            if (_canExecute == null)
            {
                return true;
            }

            // The command parameter is ignored, because the predicate takes no argument.
            return _canExecute();
        }

        public void Execute(object parameter)
        {
            // A null execute delegate makes this a no-op; otherwise the parameter is passed
            // through unchanged.
            _execute?.Invoke(parameter);
        }
    }
}
