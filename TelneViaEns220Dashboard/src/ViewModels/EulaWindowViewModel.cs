/*
 * Gives a window its title, built from the inherited application name and version, and an accept
 * command that is created on first use.
 */
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        #region Properties

        /// <summary>
        /// The title is rebuilt on every read; for example, a name of "App" and a version of "1.2"
        /// give "App v1.2".
        /// </summary>
        public string Title { get { return AppTitle + " v" + AppVersion; } }

        #endregion Properties


        #region Commands


        private DelegateCommand acceptLicenseCommand;
        public DelegateCommand AcceptLicenseCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned after
                // that, so every binding shares one object.
                return acceptLicenseCommand ??
                    (acceptLicenseCommand = new DelegateCommand(ExecuteAcceptLicenseCommand));
            }
        }


        #endregion Commands

        /// <summary>
        /// Both services are passed unchanged to the base constructor.
        /// </summary>
        public EulaWindowViewModel(
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService
            ) : base(assemblyInfoService, helpService)
        {
        }

        private void ExecuteAcceptLicenseCommand()
        {
        }
    }
}
