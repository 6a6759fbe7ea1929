/*
 * Picks a tree-row icon from the application resources based on what the row holds.
 */
using Common.Controls.TreeGridControl;
using Common.Controls.ValueConverters;
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using BootpServer.Models;

namespace BootpServer.ValueConverters
{
	public class IconConverter : ValueConverterMarkupExtension<IconConverter>
	{
		/// <summary>
		/// The resource dictionary is captured when the converter is created, so an application
		/// instance must exist by then.
		/// </summary>
		private readonly ResourceDictionary resources = Application.Current.Resources;

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TreeNode treeNode)
			{
				// A tree node is unwrapped to its Tag, which is then converted by the same rules.
				return Convert(treeNode.Tag, targetType, parameter, culture);
			}

			if (value is BootpInterface bootpInterface)
			{
				// An interface without a server object gets the warning icon.
				return bootpInterface.Server == null ? resources["WarningIcon"] : resources["NetworkIcon"];
			}

			if (value is BootpRequest bootpRequest)
			{
				if (bootpRequest.IsVendorDevice)
				{
					return resources["DeviceIcon"];
				}
			}

			// Requests that are not vendor devices, and any other value, fall through to the
			// unknown icon.
			return resources["UnknownIcon"];
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new InvalidOperationException();
	}
}
