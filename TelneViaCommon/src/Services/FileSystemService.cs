/*
 * An empty implementation of an interface that declares no members.
 */
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
	public class FileSystemService : IFileSystemService
	{
	}
}
