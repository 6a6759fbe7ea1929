/*
 * Shows an error message box captioned with the app title.
 */
using System.Windows;

namespace BootpServer.Utilities
{
	internal static class MessageBoxUtility
	{
		internal static void ShowError(string error) => MessageBox.Show(error, App.Title, MessageBoxButton.OK, MessageBoxImage.Error);
	}
}
