using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
	/// <summary>
	/// Reads the program's title and version from its assembly, and gives the folder in the user's
	/// documents that the App names after the title.
	/// </summary>
	public class AssemblyInfoService : IAssemblyInfoService
	{
		public string GetEntryAssemblyTitle() => Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;

		public FileVersionInfo GetEntryAssemblyFileVersionInfo() => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);

		public string GetLocalStoragePath() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GetEntryAssemblyTitle());
	}
}
