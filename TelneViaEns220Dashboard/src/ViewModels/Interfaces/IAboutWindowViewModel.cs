/*
 * About window contract: one command without a parameter and one taking a string.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Ens220Dashboard.ViewModels.Interfaces
{
    public interface IAboutWindowViewModel
    {
        DelegateCommand OpenLicenseAgreementCommand { get; }
        DelegateCommand<string> OpenWebLinkCommand { get; }
    }
}
