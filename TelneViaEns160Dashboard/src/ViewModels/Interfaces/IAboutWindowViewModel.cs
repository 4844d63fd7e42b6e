/*
 * Commands the about window binds to: opening the license agreement and opening a web link given
 * as a string.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Ens160Dashboard.ViewModels.Interfaces
{
	public interface IAboutWindowViewModel
	{
		DelegateCommand OpenLicenseAgreementCommand { get; }

		DelegateCommand<string> OpenWebLinkCommand { get; }
	}
}
