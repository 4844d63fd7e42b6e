using System.Linq;
using System.Windows;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Common.Services
{
	/// <summary>
	/// Finds and closes the application's open windows of a type.
	/// </summary>
	public class WindowService : IWindowService
	{
		public bool IsOpen<T>() where T : Window => Application.Current.Windows.OfType<T>().Any();

		public void CloseAll<T>() where T : Window
		{
			foreach (var window in Application.Current.Windows.OfType<T>().ToList()) window.Close();
		}
	}
}
