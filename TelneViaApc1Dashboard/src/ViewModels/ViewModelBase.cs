/*
 * Builds the shared base for view models. On construction it reads help content and entry-assembly
 * metadata (title, product name, file version, local storage path) from the two injected services
 * into read-only properties. It also exposes lazily created commands that write into the shared
 * HelpInfo object to show or hide help text.
 */
using TelviTia.min.Data;
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    public class ViewModelBase : BindableBase
    {
        #region Properties

        public string AppTitle { get; }
        public string AppName { get; }
        public string AppVersion { get; }
        public string LocalStoragePath { get; }

        public HelpInfo HelpInfo { get; }

        protected IAssemblyInfoService AssemblyInfoService { get; private set; }
        protected IHelpService HelpService { get; private set; }

        #endregion

        #region DelegateCommands

        private DelegateCommand<string> showHelpCommand;
        /// <summary>
        /// The command is created on first access and cached, so every binding receives the same
        /// instance.
        /// </summary>
        public DelegateCommand<string> ShowHelpCommand => showHelpCommand ?? (showHelpCommand = new DelegateCommand<string>(ExecuteShowHelpCommand));

        private DelegateCommand hideHelpCommand;
        public DelegateCommand HideHelpCommand => hideHelpCommand ?? (hideHelpCommand = new DelegateCommand(ExecuteHideHelpCommand));

        #endregion

        #region Constructor

        public ViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService)
        {
            AssemblyInfoService = assemblyInfoService;
            HelpService = helpService;

            // The services are used right after assignment without null checks, so a null argument
            // throws here during construction.
            HelpInfo = HelpService.GetHelpInfo();

            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;
            LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
        }

        #endregion

        #region DelegateCommands

        /// <summary>
        /// The text is set before the flag, so the help appears with the new content rather than
        /// the previous one.
        /// </summary>
        public void ExecuteShowHelpCommand(string param)
        {
            HelpInfo.Text = param;
            HelpInfo.ShowHelp = true;
        }

        public void ExecuteHideHelpCommand()
        {
            HelpInfo.ShowHelp = false;
        }

        #endregion
    }
}
