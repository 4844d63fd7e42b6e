/*
 * A view model for a firmware update window, built on DeviceInterfaceViewModelBase, which supplies
 * the connected device and the measuring state. It holds a file path and a busy flag that,
 * together with the inherited state, decide whether its single update command is enabled. Each
 * setter re-queries that command so bound controls follow the changes at once.
 * WaitForFirmwareUpdate waits off the UI thread on a completion flag.
 */
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices;
using TelneVia.Devices.Apc1;
using System;
using System.IO;
using System.Threading.Tasks;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    [Obsolete]
    public class UpdateFirmwareWindowViewModel : DeviceInterfaceViewModelBase, IUpdateFirmwareWindowViewModel
    {
        public event EventHandler UpdateCompleted;

        #region Private Members

        private bool isBusy;
        private string currentFile;
        private DelegateCommand updateFirmwareCommand;

        /// <summary>
        /// WaitForFirmwareUpdate polls this flag, and its wait ends only once the flag becomes
        /// true.
        /// </summary>
        private bool UpdateFinished;
        private bool DownloadResult;
        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the IsBusyIndicator shall be shown
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                SetProperty(ref isBusy, value);
                // The new value is stored before CanExecuteChanged is raised, so the predicate
                // reads it. Setting IsBusy to true therefore disables the update command straight
                // away.
                UpdateFirmwareCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Gets or sets the current selecetd file for update
        /// </summary>
        public string CurrentFile
        {
            get
            {
                return currentFile;
            }
            set
            {
                SetProperty(ref currentFile, value);
                // Changing the path re-runs the predicate, which checks File.Exists again for the
                // new value.
                UpdateFirmwareCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the command executed to update the device's firmware
        /// </summary>
        public DelegateCommand UpdateFirmwareCommand
        {
            get
            {
                // The command is created on first access and cached. It is enabled only when four
                // things hold: the file exists, a device is connected, no measurement runs and the
                // view model is not busy. For example, a null or empty CurrentFile makes
                // File.Exists return false, so the command stays disabled.
                return updateFirmwareCommand ?? (updateFirmwareCommand = new DelegateCommand(ExecuteUpdateFirmwareCommand,
                    () =>
                    {
                        return File.Exists(CurrentFile) && DeviceInterface != null && !IsMeasuring && !IsBusy;
                    }));
            }
        }

        #endregion Public Properties
        #region Constructors

        /// <summary>
        /// Constructor of the class TelneVia.Apc1Dashboard.ViewModels.UpdateFirmwareWindowViewModel.
        /// </summary>
        /// <param name="assemblyInfoService"></param>
        /// <param name="helpService"></param>
        /// <param name="notificationService"></param>
        /// <param name="dialogService"></param>
        /// <param name="deviceService"></param>
        public UpdateFirmwareWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService, INotificationService notificationService, IDialogService dialogService, IDeviceService deviceService) : base(assemblyInfoService, helpService, notificationService, dialogService, deviceService)
        {
        }
        #endregion Constructors

        [Obsolete]
        protected virtual async void ExecuteUpdateFirmwareCommand()
        {
        }

        [Obsolete]
        private async Task WaitForFirmwareUpdate()
        {
            // The loop runs on a thread-pool thread because Thread.Sleep blocks. It checks the
            // flag once per second, so completion is noticed up to a second late.
            await Task.Run(() =>
            {
                while (!UpdateFinished)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            });
        }

        [Obsolete]
        private void DownloadTask_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
