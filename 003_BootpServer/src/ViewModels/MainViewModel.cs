/*
 * Holds the main window's state and commands for the shared BootpManager instance. Window size
 * reads and writes the application settings directly. IsRunning tracks whether that manager was
 * started here, and every command checks it. Commands that act on tree items take the command
 * parameter and ignore values of the wrong type. Closing the window clears the manager.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Windows.Input;
using BootpServer.Commands;
using BootpServer.Managers;
using BootpServer.Models;
using BootpServer.Properties;
using Common.Controls.TreeGridControl;

namespace BootpServer.ViewModels
{
	internal class MainViewModel : Screen
	{
		private readonly IWindowManager _windowManager;
		private bool _isRunning;
		private bool _isFilterOn;

		public string Title { get; }
		public string FilterToolTip { get; }
		public BootpTreeModel TreeModel { get; }

		/// <summary>
		/// This property has no backing field and is computed from IsFilterOn, so the IsFilterOn
		/// setter raises its change notification.
		/// </summary>
		public Visibility ConnectingLineVisibility => IsFilterOn ? Visibility.Hidden : Visibility.Visible;

		/// <summary>
		/// Width and Height read and write Settings.Default on every access and raise no change
		/// notification of their own.
		/// </summary>
		public double Width
		{
			get => Settings.Default.MainWindowWidth;
			set => Settings.Default.MainWindowWidth = value;
		}

		public double Height
		{
			get => Settings.Default.MainWindowHeight;
			set => Settings.Default.MainWindowHeight = value;
		}

		public bool IsRunning
		{
			get => _isRunning;
			private set => Set(ref _isRunning, value);
		}

		public bool IsFilterOn
		{
			get => _isFilterOn;
			set
			{
				// Set returns true only when the value actually changes, so the dependent
				// visibility is only re-announced on a real toggle.
				if (Set(ref _isFilterOn, value, nameof(IsFilterOn)))
				{
					NotifyOfPropertyChange(nameof(ConnectingLineVisibility));
				}
			}
		}

		public ICommand StopCommand { get; }
		public ICommand StartCommand { get; }
		public ICommand ReloadCommand { get; }
		public ICommand AboutCommand { get; }
		public ICommand ClearCommand { get; }
		public ICommand ResetCommand { get; }
		public ICommand ReplyCommand { get; }
		public ICommand RemoveCommand { get; }
		public ICommand ExpandCommand { get; }
		public ICommand CollapseCommand { get; }

		public MainViewModel(IWindowManager windowManager)
		{
			_windowManager = windowManager;

			Title = App.Title;
			TreeModel = new BootpTreeModel(BootpManager.This);
			FilterToolTip = "Show Evnedor devices only";
			AboutCommand = new RelayCommand(OnAboutExecuted);
			ClearCommand = new RelayCommand(OnClearExecuted);
			ResetCommand = new RelayCommand(OnResetExecuted);
			ReplyCommand = new RelayCommand(OnReplyExecuted);
			RemoveCommand = new RelayCommand(OnRemoveExecuted);
			ExpandCommand = new RelayCommand(OnExpandExecuted);
			CollapseCommand = new RelayCommand(OnCollapseExecuted);
			// Stop can run only while the server is running. Start and Reload can run only while
			// it is stopped, so Update is never called on a live server.
			StopCommand = new RelayCommand(OnStopExecuted, CanExecuteOnRunning);
			StartCommand = new RelayCommand(OnStartExecuted, CanExecuteOnNotRunning);
			ReloadCommand = new RelayCommand(OnReloadExecuted, CanExecuteOnNotRunning);
		}

		/// <summary>
		/// IsRunning is set only after Run returns, so if Run throws, the state stays at not
		/// running.
		/// </summary>
		private void RunBootpServer()
		{
			if (!IsRunning)
			{
				BootpManager.This.Run();
				IsRunning = true;
			}
		}

		private void StopBootpServer()
		{
			if (IsRunning)
			{
				BootpManager.This.Stop();
				IsRunning = false;
			}
		}


		public void OnWindowClosed(object sender, EventArgs e) => BootpManager.This.Clear();


		private bool CanExecuteOnRunning() => IsRunning;
		private bool CanExecuteOnNotRunning() => !IsRunning;

		public void OnStartExecuted(object obj)
		{
			if (!IsRunning)
			{
				RunBootpServer();
			}
		}

		public void OnStopExecuted(object obj)
		{
			if (IsRunning)
			{
				StopBootpServer();
			}
		}

		public void OnReloadExecuted(object obj)
		{
			if (!IsRunning)
			{
				BootpManager.This.Update();
			}
		}

		public void OnExpandExecuted(object obj)
		{
			if (obj is TreeNode treeNode)
			{
				foreach (var node in treeNode.AllNodes)
				{
					node.IsExpanded = true;
				}
			}
		}

		public void OnCollapseExecuted(object obj)
		{
			if (obj is TreeNode treeNode)
			{
				foreach (var node in treeNode.AllNodes)
				{
					node.IsExpanded = false;
				}
			}
		}

		/// <summary>
		/// A null parameter clears every interface. A BootpInterface parameter clears only that
		/// interface. Anything else is ignored.
		/// </summary>
		public void OnClearExecuted(object obj)
		{
			if (obj == null)
			{
				foreach (BootpInterface bootpInterface in BootpManager.This.BootpInterfaces)
				{
					bootpInterface.ClearRequests();
				}
			}
			else if (obj is BootpInterface bootpInterface)
			{
				bootpInterface.ClearRequests();
			}
		}

		public void OnResetExecuted(object obj)
		{
			if (obj is BootpRequest bootpRequest)
			{
				BootpManager.This.Reset(bootpRequest);
			}
		}

		public void OnReplyExecuted(object obj)
		{
			if (obj is BootpRequest bootpRequest)
			{
				BootpManager.This.Reply(bootpRequest);
			}
		}

		public void OnRemoveExecuted(object obj)
		{
			if (obj is BootpRequest bootpRequest)
			{
				// The request is removed through the interface it points back to, not through the
				// manager.
				bootpRequest.BootpInterface.RemoveRequest(bootpRequest);
			}
		}

		/// <summary>
		/// A new AboutViewModel is resolved from the container each time, and the dialog task is
		/// not awaited.
		/// </summary>
		public void OnAboutExecuted(object obj) => _windowManager.ShowDialogAsync(IoC.Get<AboutViewModel>());
	}
}
