/*
 * EULA window contract: a read-only title and a parameterless accept command.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Ens220Dashboard.ViewModels.Interfaces
{
    public interface IEulaWindowViewModel
    {
        string Title { get; }
        DelegateCommand AcceptLicenseCommand { get; }
    }
}
