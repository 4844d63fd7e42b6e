/*
 * An interface with no members, implemented by FileSystemService.
 */
namespace TelneVia.Common.Services.Interfaces
{
	public interface IFileSystemService
	{
	}
}
