using Caliburn.Micro;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Versioning;

namespace BootpServer.ViewModels
{
	internal class AboutViewModel : Screen
	{
		public string Title { get; }
		public string Build { get; }
		public string Version { get; }
		public string Copyright { get; }


		public AboutViewModel()
		{ 
			var assembly = Assembly.GetExecutingAssembly();
			var assemblyName = assembly.GetName();

			Title = App.Title;
			Copyright = $"© 2025 by EVNEDOR CO., LTD. ALL RIGHT RESERVED";
			Version = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
			Build = $"{assemblyName.Version.Build}.{assemblyName.Version.Revision}";
		}
	}
}
