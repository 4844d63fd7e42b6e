using TelviTia.min.Data;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.Services.Interfaces;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    /// <summary>
    /// Represents a view model base class with functionalities related to MVVM (Model-View-ViewModel) pattern.
    /// Implements <see cref="BindableBase"/>.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        /// <summary>
        /// The title of the application.
        /// </summary>
        public string AppTitle { get; }

        /// <summary>
        /// The name of the application.
        /// </summary>
        public string AppName { get; }

        /// <summary>
        /// The version of the application.
        /// </summary>
        public string AppVersion { get; }

        /// <summary>
        /// The local storage path for the application.
        /// </summary>
        public string LocalStoragePath { get; }

        /// <summary>
        /// Helper object holding the help text and its visibility.
        /// </summary>
        public HelpInfo HelpInfo { get; }

        /// <summary>
        /// Command to show help.
        /// </summary>
        private DelegateCommand<string> showHelpCommand;
        public DelegateCommand<string> ShowHelpCommand
        {
            get
            {
                return this.showHelpCommand ?? (this.showHelpCommand = new DelegateCommand<string>(this.ExecuteShowHelpCommand));
            }
        }

        /// <summary>
        /// Command to hide help.
        /// </summary>
        private DelegateCommand hideHelpCommand;
        public DelegateCommand HideHelpCommand
        {
            get
            {
                return this.hideHelpCommand ?? (this.hideHelpCommand = new DelegateCommand(this.ExecuteHideHelpCommand));
            }
        }

        /// <summary>
        /// Gets or sets the service for retrieving information about the assembly.
        /// </summary>
        protected IAssemblyInfoService AssemblyInfoService { get; private set; }

        /// <summary>
        /// Gets or sets the service for providing application level help texts and links.
        /// </summary>
        protected IHelpService HelpService { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase"/> class.
        /// </summary>
        public ViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService)
        {
            this.AssemblyInfoService = assemblyInfoService;
            this.HelpService = helpService;

            this.HelpInfo = this.HelpService.GetHelpInfo();

            this.AppTitle = this.AssemblyInfoService.GetEntryAssemblyTitle();
            this.AppName = this.AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            this.AppVersion = this.AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;

            this.LocalStoragePath = this.AssemblyInfoService.GetLocalStoragePath();
        }

        /// <summary>
        /// Executes the <see cref="ShowHelpCommand"/> with the specified parameter.
        /// </summary>
        /// <param name="param">The parameter for the command.</param>
        public void ExecuteShowHelpCommand(string param)
        {
            this.HelpInfo.Text = param;
            this.HelpInfo.ShowHelp = true;
        }

        /// <summary>
        /// Hides the help.
        /// </summary>
        public void ExecuteHideHelpCommand()
        {
            this.HelpInfo.ShowHelp = false;
        }
    }
}
