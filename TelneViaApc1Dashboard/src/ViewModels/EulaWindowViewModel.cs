/*
 * Backs the license window, exposing a window title made from the application name and version,
 * and an accept command that is created on first use.
 */
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        /// <summary>
        /// If AppTitle is "Dash" and AppVersion is "1.0", this yields "Dash v1.0".
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;

        private DelegateCommand acceptLicenseCommand;
        /// <summary>
        /// Built on first read and cached in the field, so later reads return the same instance.
        /// </summary>
        public DelegateCommand AcceptLicenseCommand => acceptLicenseCommand ?? (acceptLicenseCommand = new DelegateCommand(ExecuteAcceptLicenseCommand));

        public EulaWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {
        }

        private void ExecuteAcceptLicenseCommand()
        {
        }
    }
}
