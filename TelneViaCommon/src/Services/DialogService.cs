/*
 * Shows Windows Forms folder and file pickers and disposes each dialog after use. Each method
 * returns the chosen path, or null when the dialog did not end with OK.
 */
using System.Windows.Forms;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
	public class DialogService : IDialogService
	{
		public string OpenFolder(string title, string initialFolder)
		{
			using (var dialog = new FolderBrowserDialog { Description = title, SelectedPath = initialFolder })
			{
				return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
			}
		}

		public string OpenFile(string title, string filter)
		{
			using (var dialog = new OpenFileDialog { Title = title, Filter = filter })
			{
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
			}
		}
	}
}
