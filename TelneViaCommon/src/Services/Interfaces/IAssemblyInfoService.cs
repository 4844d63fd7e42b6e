/*
 * Contract for reading the entry assembly's title and file version, and for getting the local
 * storage folder path.
 */
using System.Diagnostics;

namespace TelneVia.Common.Services.Interfaces
{
	public interface IAssemblyInfoService
	{
		string GetEntryAssemblyTitle();
		FileVersionInfo GetEntryAssemblyFileVersionInfo();
		string GetLocalStoragePath();
	}
}
