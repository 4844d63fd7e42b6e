using TelneVia.Common.Commands;
using TelneVia.Ens160Dashboard.Models;
using TelneVia.Common.Services.Interfaces;

using TelneVia.Ens160Dashboard.Services.Interfaces;


using TelviTia.min.Data;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;

namespace TelneVia.Ens160Dashboard.ViewModels
{
    /// <summary>
    /// Base implementation for all <c>ViewModel</c> types within this application.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        #region Properties

        /// <summary>
        /// Gets the application title.
        /// </summary>
        public string AppTitle { get; }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        public string AppName { get; }

        /// <summary>
        /// Gets the application version number.
        /// </summary>
        public string AppVersion { get; }

        /// <summary>
        /// Gets the application data folder.
        /// </summary>
        public string LocalStoragePath { get; }

        /// <summary>
        /// Gets the <c>HelpInfo</c> object.
        /// </summary>
        public HelpInfo HelpInfo { get; }

        /// <summary>
        /// Gets if the device supports a custom mode, yet to be defined.
        /// </summary>
        public bool HasCustomMode => false;

        #endregion

        #region Commands

        private DelegateCommand<string> showHelpCommand;
        private DelegateCommand hideHelpCommand;

        /// <summary>
        /// Gets the command that opens the helpbox/textbox and displays a help panel.
        /// </summary>
        public DelegateCommand<string> ShowHelpCommand
        {
            get => showHelpCommand ??
                (showHelpCommand = new DelegateCommand<string>(ExecuteShowHelpCommand));
        }

        /// <summary>
        /// Gets the command that hides the helpbox/textbox.
        /// </summary>
        public DelegateCommand HideHelpCommand
        {
            get => hideHelpCommand ?? (hideHelpCommand = new DelegateCommand(ExecuteHideHelpCommand));
        }

        #endregion

        #region IOC, DI, Interfaces

        /// <summary>
        /// Gets the <c>IAssemblyService</c> instance that is used by this <c>ViewModel</c> to obtain information from the .Net <c>AssemblyInfo</c>.
        /// </summary>
        protected IAssemblyInfoService AssemblyInfoService { get; private set; }

        /// <summary>
        /// Gets the <c>IHelpService</c> instance that is used by this <c>ViewModel</c>.
        /// </summary>
        protected IHelpService HelpService { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new <c>ViewModelBase</c> instance
        /// </summary>
        /// <param name="assemblyInfoService">An <c>IAssemblyInfoService</c> instance to be assigned after new initialization.</param>
        /// <param name="helpService">An <c>IHelpService</c> instance to be assigned after new initialization.</param>
        public ViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService)
        {
            AssemblyInfoService = assemblyInfoService;
            HelpService = helpService;

            HelpInfo = HelpService.GetHelpInfo();

            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;
            LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
        }

        #region Command execute() callbacks

        /// <summary>
        /// Opens the helpbox/textbox and displays a help panel.
        /// </summary>
        public void ExecuteShowHelpCommand(string param)
        {
            HelpInfo.Text = param;
            HelpInfo.ShowHelp = true;
        }

        /// <summary>
        /// Hides the helpbox/textbox.
        /// </summary>
        public void ExecuteHideHelpCommand()
        {
            HelpInfo.ShowHelp = false;
        }

        #endregion
    }
}
