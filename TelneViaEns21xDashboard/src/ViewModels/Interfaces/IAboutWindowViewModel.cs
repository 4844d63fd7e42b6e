using TelneVia.Common.Commands;


namespace TelneVia.Ens21xDashboard.ViewModels.Interfaces
{
    /// <summary>
    /// Exposes the commands of the about window.
    /// </summary>
    public interface IAboutWindowViewModel
    {
        DelegateCommand OpenLicenseAgreementCommand { get; }

        DelegateCommand<string> OpenWebLinkCommand { get; }
    }
}
