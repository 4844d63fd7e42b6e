/*
 * Backs the About window with three commands: opening the license file, opening the release notes,
 * and launching a link string passed in from the view. Each command is created on first access and
 * cached in its field. The two file commands are enabled only while their relative path exists,
 * which resolves against the process's current directory. Both check for the file again before
 * starting it through Process.Start.
 */
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using TelneVia.Ens220Dashboard.ViewModels.Interfaces;
using System.Diagnostics;
using System.IO;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    /// <summary>
    /// This is the View Model class for the AboutWindow.xaml
    /// </summary>
    public class AboutWindowViewModel : ViewModelBase, IAboutWindowViewModel
    {
        const string licensePath = "LICENSE.rtf";
        const string releaseNotesPath = "ReleaseNotes.txt";

        private DelegateCommand openLicenseAgreementCommand;
        private DelegateCommand openReleaseNotesCommand;
        private DelegateCommand<string> openWebLinkCommand;


        /// <summary>
        /// The execute methods check File.Exists again, so a file removed after CanExecute was last
        /// evaluated is skipped without an error.
        /// </summary>
        public DelegateCommand OpenLicenseAgreementCommand => openLicenseAgreementCommand ??
                                                        (openLicenseAgreementCommand = new DelegateCommand(
                                                            ExecuteOpenLicenseAgreementCommand, () => File.Exists(licensePath)));

        public DelegateCommand OpenReleaseNotesCommand => openReleaseNotesCommand ??
                                                        (openReleaseNotesCommand = new DelegateCommand(
                                                            ExecuteOpenReleaseNotesCommand, () => File.Exists(releaseNotesPath)));        

        /// <summary>
        /// No CanExecute is supplied, so this command is always available and starts whatever
        /// string the view passes as its parameter.
        /// </summary>
        public DelegateCommand<string> OpenWebLinkCommand => openWebLinkCommand ??
                                                      (openWebLinkCommand = new DelegateCommand<string>(
                                                          ExecuteOpenWebLinkCommand));

        public AboutWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {

        }


        private void ExecuteOpenLicenseAgreementCommand()
        {
            if (File.Exists(licensePath))
                Process.Start(new ProcessStartInfo(licensePath));
        }

        private void ExecuteOpenReleaseNotesCommand()
        {
            if (File.Exists(releaseNotesPath))
                Process.Start(new ProcessStartInfo(releaseNotesPath));
        }

        private void ExecuteOpenWebLinkCommand(string url)
        {
            Process.Start(new ProcessStartInfo(url));
        }
    }
}
