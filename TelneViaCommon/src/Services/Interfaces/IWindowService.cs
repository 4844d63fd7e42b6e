/*
 * Contract for checking whether any window of a type is open and for closing all of them.
 */
using System.Windows;

namespace TelneVia.Common.Services.Interfaces
{
	public interface IWindowService
	{
		bool IsOpen<T>() where T : Window;
		void CloseAll<T>() where T : Window;
	}
}
