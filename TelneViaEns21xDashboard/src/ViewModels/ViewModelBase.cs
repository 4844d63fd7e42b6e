/*
 * Base view model that reads application metadata once at construction and owns the shared help
 * model that the two help commands change. The assembly info and help services must be supplied to
 * the constructor, since it calls both right away. The metadata properties are get-only, so they
 * stay fixed for the view model's lifetime.
 */
using TelviTia.min.Data;
using TelviTia.Shepherd;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services.Interfaces;

namespace TelneVia.Ens21xDashboard.ViewModels
{
    public class ViewModelBase : BindableBase
    {

        #region "Service Properties"

        protected IAssemblyInfoService AssemblyInfoService { get; private set; }
        protected IHelpService HelpService { get; private set; }

        #endregion "Service Properties"


        #region "Public Properties"

        /// <summary>
        /// Application title, metadata.
        /// </summary>
        public string AppTitle { get; }

        /// <summary>
        /// Application name, metadata.
        /// </summary>
        public string AppName { get; }

        /// <summary>
        /// Application version, metadata.
        /// </summary>
        public string AppVersion { get; }

        /// <summary>
        /// Local storage path of the application.
        /// </summary>
        public string LocalStoragePath { get; }

        /// <summary>
        /// Wrapper for the help info model.
        /// </summary>
        public HelpInfo HelpInfo { get; }

        #endregion "Public Properties"


        #region "Commands"

        /// <summary>
        /// Show help information for the given help text.
        /// </summary>
        public DelegateCommand<string> ShowHelpCommand => showHelpCommand ??= new DelegateCommand<string>(ExecuteShowHelpCommand);
        private DelegateCommand<string> showHelpCommand;

        /// <summary>
        /// Hides the help information.
        /// </summary>
        public DelegateCommand HideHelpCommand => hideHelpCommand ??= new DelegateCommand(ExecuteHideHelpCommand);
        private DelegateCommand hideHelpCommand;

        #endregion "Commands"


        #region "Constructor"

        /// <summary>
        /// Both services are used inside the constructor, so neither can be null.
        /// </summary>
        public ViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService)
        {
            AssemblyInfoService = assemblyInfoService;
            HelpService = helpService;

            // Derived view models read HelpInfo.ShowHelp, for example to decide whether navigation
            // should swap the help text.
            HelpInfo = HelpService.GetHelpInfo();

            // File version info is fetched twice, once for the product name and once for the file
            // version.
            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;
            LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
        }

        #endregion "Constructor"


        #region "Commands"

        /// <summary>
        /// Sets the text before showing so the panel appears with the new content; a null param is
        /// stored as it is.
        /// </summary>
        public void ExecuteShowHelpCommand(string param)
        {
            HelpInfo.Text = param;
            HelpInfo.ShowHelp = true;
        }

        /// <summary>
        /// Only hides the panel; Text is kept and is overwritten by the next show.
        /// </summary>
        public void ExecuteHideHelpCommand()
        {
            HelpInfo.ShowHelp = false;
        }

        #endregion "Commands"

    }
}
