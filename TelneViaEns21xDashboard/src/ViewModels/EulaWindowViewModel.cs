/*
 * Backs a license-acceptance window: the title joins the base class's application title and
 * version, and the accept command is created lazily on first read and then reused.
 */
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens21xDashboard.Services.Interfaces;
using TelneVia.Ens21xDashboard.ViewModels.Interfaces;

namespace TelneVia.Ens21xDashboard.ViewModels
{
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        public string Title => AppTitle + " v" + AppVersion;


        #region "Commands"

        /// <summary>
        /// The ??= assignment builds the command only once, so bindings that read this property
        /// repeatedly all get the same instance.
        /// </summary>
        public DelegateCommand AcceptLicenseCommand => acceptLicenseCommand ??= new DelegateCommand(ExecuteAcceptLicenseCommand);
        private DelegateCommand acceptLicenseCommand;

        #endregion "Commands"


        #region "Constructor"

        public EulaWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {
        }

        #endregion "Constructor"


        #region "Commands"

        private void ExecuteAcceptLicenseCommand()
        {
        }

        #endregion "Commands"

    }
}
