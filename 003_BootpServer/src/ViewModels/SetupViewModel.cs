/*
 * Backs the dialog that asks for the address a Reply gives a device. IPAddress is the text of the
 * four boxes; Address is that text as an address, or null while it is not four numbers from 0 to
 * 255, which is also the error the view shows.
 */
using System.ComponentModel;
using System.Linq;
using System.Net;
using Caliburn.Micro;

namespace BootpServer.ViewModels
{
	internal class SetupViewModel : Screen, IDataErrorInfo
	{
		private string _ipAddress;

		public string IPAddress
		{
			get => _ipAddress;
			set => Set(ref _ipAddress, value);
		}

		public IPAddress Address
		{
			get
			{
				var parts = _ipAddress?.Split('.');
				if (parts == null || parts.Length != 4 || !parts.All(p => byte.TryParse(p, out _)))
					return null;
				return new System.Net.IPAddress(parts.Select(byte.Parse).ToArray());
			}
		}

		public string Error => null;

		public string this[string columnName] =>
			columnName == nameof(IPAddress) && Address == null ? "Enter four numbers from 0 to 255." : null;

		public SetupViewModel(IPAddress address)
		{
			_ipAddress = address.ToString();
		}
	}
}
