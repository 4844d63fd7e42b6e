/*
 * Contract for the license window: a read-only title and a command that accepts the license.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Ens160Dashboard.ViewModels.Interfaces
{
	public interface IEulaWindowViewModel
	{
		string Title {  get; }

		DelegateCommand AcceptLicenseCommand { get; }
	}
}
