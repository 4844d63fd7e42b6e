/*
 * Backs the About window with three commands that hand files or URLs to the Windows shell, which
 * opens them in their associated application. The two document commands are enabled only while
 * their file exists and check again when run. The web link command takes the URL as its command
 * parameter.
 */
using TelneVia.Ens160Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens160Dashboard.Services.Interfaces;
using System.Diagnostics;
using System.IO;
using System;

namespace TelneVia.Ens160Dashboard.ViewModels
{
    /// <summary>
    /// View model for the <see cref="TelneVia.Ens160Dashboard.Views.AboutWindow"/>.
    /// </summary>
    public class AboutWindowViewModel : ViewModelBase, IAboutWindowViewModel
    {
        #region Private Members

        // Paths to the license agreement file and release notes file
        private const string licensePath = "LICENSE.rtf";
        /// <summary>
        /// Both paths are relative, so File.Exists and Process.Start resolve them against the
        /// process's current working directory, which may differ from the executable's folder.
        /// </summary>
        private const string releaseNotesPath = "ReleaseNotes.txt";

        private DelegateCommand openLicenseAgreementCommand;
        private DelegateCommand openReleaseNotesCommand;

        /// <summary>
        /// This command is generic because the view passes the URL to open as the command
        /// parameter.
        /// </summary>
        private DelegateCommand<string> openWebLinkCommand;
        #endregion Private Members

        /// <summary>
        /// Gets the command executed to open the license agreement document.
        /// </summary>
        public DelegateCommand OpenLicenseAgreementCommand
        {
            get
            {
                // Created once and cached. CanExecute reports whether the licence file is present,
                // so the bound button is disabled while the file is missing.
                return openLicenseAgreementCommand ?? (openLicenseAgreementCommand = new DelegateCommand(ExecuteOpenLicenseAgreementCommand,
                    () => { return File.Exists(licensePath); }));
            }
        }

        /// <summary>
        /// Gets the command executed to open the release notes document.
        /// </summary>
        public DelegateCommand OpenReleaseNotesCommand
        {
            get
            {
                // Works the same way as the licence command, but for the release notes file.
                return openReleaseNotesCommand ?? (openReleaseNotesCommand = new DelegateCommand(ExecuteOpenReleaseNotesCommand,
                    () => { return File.Exists(releaseNotesPath); }));
            }
        }

        /// <summary>
        /// Gets the command executed to open a web link
        /// </summary>
        public DelegateCommand<string> OpenWebLinkCommand
        {
            get
            {
                // There is no CanExecute predicate, so this command is always enabled whatever URL
                // is bound.
                return openWebLinkCommand ?? (openWebLinkCommand = new DelegateCommand<string>(ExecuteOpenWebLinkCommand));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TelneVia.Ens160Dashboard.ViewModels.AboutWindowViewModel"/>.
        /// </summary>
        public AboutWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {
        }

        private void ExecuteOpenLicenseAgreementCommand()
        {
            // The file is checked again here because it can disappear after CanExecute was last
            // evaluated. A missing file does nothing at all rather than letting Process.Start
            // fail.
            if (File.Exists(licensePath))
            {
                // On .NET Framework a ProcessStartInfo built from only a file name defaults to
                // UseShellExecute = true. The shell therefore opens the document with the program
                // registered for its extension.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(licensePath);
                Process.Start(processStartInfo);
            }
        }

        private void ExecuteOpenReleaseNotesCommand()
        {
            if (File.Exists(releaseNotesPath))
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(releaseNotesPath);
                Process.Start(processStartInfo);
            }
        }

        /// <summary>
        /// The URL goes to the shell unchecked, so the shell's default handler for its scheme opens
        /// it.
        /// </summary>
        private void ExecuteOpenWebLinkCommand(String url)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo(url);
            Process.Start(processStartInfo);
        }
    }
}
