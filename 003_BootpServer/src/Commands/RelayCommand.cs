/*
 * A command that runs a delegate with the command parameter, guarded by an optional check that WPF
 * asks again whenever it re-queries its commands. IOGuide2.Core (012) has the same class; this small
 * tool keeps its own rather than bring in that library.
 */
using System;
using System.Windows.Input;

namespace BootpServer.Commands
{
	public class RelayCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Func<bool> _canExecute;

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public RelayCommand(Action<object> execute, Func<bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

		public void Execute(object parameter) => _execute?.Invoke(parameter);
	}
}
