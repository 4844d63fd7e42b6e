/*
 * Supplies the data for a licence window: a title made of the inherited application title and
 * version, and an accept command that is created on first access and then reused.
 */
using TelneVia.Ens160Dashboard.Services.Interfaces;
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Ens160Dashboard.ViewModels
{
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        public string Title => AppTitle + " v" + AppVersion;

        private DelegateCommand acceptLicenseCommand;
        /// <summary>
        /// The command is created on the first read of this property and cached, so every binding
        /// gets the same instance.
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
