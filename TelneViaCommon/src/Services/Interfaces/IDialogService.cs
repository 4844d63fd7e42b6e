namespace TelneVia.Common.Services.Interfaces
{
	public interface IDialogService
	{
		/// <summary>Asks for a folder; null or empty when cancelled.</summary>
		string OpenFolder(string title, string initialFolder);

		/// <summary>Asks for a file; null or empty when cancelled.</summary>
		string OpenFile(string title, string filter);
	}
}
