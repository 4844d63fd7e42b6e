/*
 * Mirrors the device service's selected ENS160 and measuring state into bindable properties, and
 * exposes commands for selecting a device, starting and stopping measurements, writing the
 * configuration and resetting baselines. The service's DeviceChanged and MeasurementStateChanged
 * events refresh the mirrored values. Each change re-raises CanExecuteChanged on the four device
 * commands so bound buttons enable and disable. Setting SelectedDevice goes through the service
 * rather than the field, and the new value comes back through DeviceChanged. Dispose removes the
 * event handlers; without it, the service's events keep the view model reachable.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

using TelneVia.Common;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens160Dashboard.Services.Interfaces;
using TelneVia.Usb.Hid;
using ScottPlot;
using TelneVia.Ens160Dashboard.Models;
using System.Windows.Threading;
using TelneVia.Ens160Dashboard.Localization;

namespace TelneVia.Ens160Dashboard.ViewModels
{
    public class DeviceInterfaceViewModelBase : ViewModelBase
    {
        #region --- Backing fields ---

        private ENS160 deviceInterface = null;

        #endregion --- Backing fields ---


        #region --- Properties (public/protected) ---

        /// <summary>
        /// This binds directly to the shared DeviceManager list, so every view model sees the same
        /// collection.
        /// </summary>
        public ObservableCollection<ENS160> Devices => DeviceManager.SharedInstance.Devices;

        /// <summary>
        /// This is the service's own BridgeInfo instance, so its property changes show up here
        /// without any copying.
        /// </summary>
        public BridgeInfo BridgeInfo { get; }

        public ENS160 DeviceInterface
        {
            get => deviceInterface;
            protected set
            {
                // Only when SetProperty reports true are the commands re-queried and
                // SelectedDevice announced, since SelectedDevice reads this property.
                if (SetProperty(ref deviceInterface, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    ResetBaselinesCommand.RaiseCanExecuteChangedDispatched();
                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }

        public bool isMeasuring = false;
        public bool IsMeasuring
        {
            get => isMeasuring;
            protected set
            {
                // The same four commands depend on IsMeasuring, so they are re-queried here too.
                // SelectedDevice is not affected.
                if (SetProperty(ref isMeasuring, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    ResetBaselinesCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }

        public ENS160 SelectedDevice
        {
            get => DeviceInterface;
            // The setter forwards to the service and stores nothing. The getter changes only after
            // the service raises DeviceChanged, and choosing the device already in use, matched by
            // serial, changes nothing.
            set => DeviceService.SelectDeviceInterface(value);
        }

        #endregion --- Properties (public/protected) ---


        #region --- Commands (public) ---

        private DelegateCommand<ENS160> selectDeviceInterfaceCommand = null;
        public DelegateCommand<ENS160> SelectDeviceInterfaceCommand
        {
            get => selectDeviceInterfaceCommand
                ?? (selectDeviceInterfaceCommand = new DelegateCommand<ENS160>(DeviceService.SelectDeviceInterface));
        }

        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand = null;
        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand
        {
            get => startMeasurementCommand
                ?? (startMeasurementCommand = new DelegateCommand<MeasurementTimerMode>(
                    DeviceService.StartMeasurement,
                    timerMode => DeviceInterface != null && IsMeasuring == false
                ));
        }

        private DelegateCommand stopMeasurementCommand = null;
        public DelegateCommand StopMeasurementCommand
        {
            get => stopMeasurementCommand
                ?? (stopMeasurementCommand = new DelegateCommand(
                    DeviceService.StopMeasurement,
                    () => DeviceInterface != null && IsMeasuring == true)
                );
        }

        private DelegateCommand writeConfigCommand = null;
        public DelegateCommand WriteConfigCommand
        {
            get => writeConfigCommand
                ?? (writeConfigCommand = new DelegateCommand(
                    DeviceService.WriteConfig,
                    () => DeviceInterface != null)
                );
        }

        private DelegateCommand resetBaselinesCommand = null;
        public DelegateCommand ResetBaselinesCommand
        {
            get => resetBaselinesCommand
                ?? (resetBaselinesCommand = new DelegateCommand(
                    ExecuteResetBaseLines,
                    () => DeviceInterface != null && IsMeasuring == false)
                );
        }

        #endregion --- Commands (public) ---
        

        #region --- Private/protected properties ---

        internal IDeviceService DeviceService { get; private set; }
        protected INotificationService NotificationService { get; private set; }
        protected IDialogService DialogService { get; private set; }

        #endregion --- Private/protected properties ---


        #region --- Construction ---

        /// <summary>
        /// WPF takes this lock whenever it reads Devices for a binding.
        /// </summary>
        object devicesLock = new object();
        public DeviceInterfaceViewModelBase(IAssemblyInfoService assemblyInfoService,
                                            IHelpService helpService,
                                            INotificationService notificationService,
                                            IDialogService dialogService,
                                            IDeviceService deviceService
            ) : base(assemblyInfoService, helpService)
        {
            // Get all services
            DeviceService = deviceService;
            NotificationService = notificationService;
            DialogService = dialogService;

            // Initialize BindingOperations to access the collection from a different thread
            // NOTE: This only hijacks the ObservableCollection from the DeviceManager and has no business in the DeviceService
            BindingOperations.EnableCollectionSynchronization(Devices, devicesLock);

            // Add event handlers
            DeviceService.DeviceChanged += OnDeviceChanged;
            DeviceService.MeasurementStateChanged += OnMeasurementStateChanged;

            // Initiaize properties
            BridgeInfo = DeviceService.GetBridgeInfo();
            // These run after the services are assigned because the DeviceInterface setter touches
            // the commands, and their lazy getters build delegates from DeviceService.
            DeviceInterface = DeviceService.GetDeviceInterface();
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        #endregion --- Construction ---
        

        #region --- Functions (public/protected) ---

        public virtual void Dispose()
        {
            // Call this when the view model is discarded. Otherwise the service keeps calling
            // these handlers and holds the view model in memory.
            DeviceService.DeviceChanged -= OnDeviceChanged;
            DeviceService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }

        #endregion --- Functions (public/protected) ---


        #region --- Functions (event) ---
        
        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            // The device is read back from the service because the event carries no data.
            DeviceInterface = DeviceService.GetDeviceInterface();
        }

        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        #endregion --- Functions (event) ---
        
        
        #region --- Functions (Commands) ---

        protected virtual void ExecuteResetBaseLines()
        {
            // A false result shows the error notice whether the service refused the reset or the
            // reset itself failed.
            if (DeviceService.ResetBaselines())
            {
                NotificationService.Success(Strings.ResetBaselinesMessageSuccess, Strings.ResetBaselinesMessageTitle);
            }
            else
            {
                NotificationService.Error(Strings.ResetBaselinesMessageFailure, Strings.ResetBaselinesMessageTitle);
            }
        }

        #endregion --- Functions (Commands) ---
    }
}
