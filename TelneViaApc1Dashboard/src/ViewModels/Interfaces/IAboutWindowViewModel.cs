/*
 * About window view model exposing a command that opens the license agreement and a
 * string-parameter command for web links.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Apc1Dashboard.ViewModels.Interfaces
{
    public interface IAboutWindowViewModel
    {
        #region Properties

        DelegateCommand OpenLicenseAgreementCommand { get; }
        DelegateCommand<string> OpenWebLinkCommand { get; }

        #endregion Properties

    }
}
