/*
 * Exposes the license window's title and the command that accepts the license.
 */
using TelneVia.Common.Commands;


namespace TelneVia.Ens21xDashboard.ViewModels.Interfaces
{
    public interface IEulaWindowViewModel
    {
        string Title { get; }

        DelegateCommand AcceptLicenseCommand { get; }
    }
}
