/*
 * License window view model exposing a read-only title and a command that accepts the license.
 */
using TelneVia.Common.Commands;

namespace TelneVia.Apc1Dashboard.ViewModels.Interfaces
{
    public interface IEulaWindowViewModel
    {
        #region Properties

        string Title { get; }

        DelegateCommand AcceptLicenseCommand { get; }

        #endregion Properties

    }
}
