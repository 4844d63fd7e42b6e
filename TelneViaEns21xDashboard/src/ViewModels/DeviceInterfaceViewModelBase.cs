/*
 * Base view model that mirrors the device service's current device and measuring state into
 * bindable properties. It exposes commands to select a device, start and stop measurement, write
 * the configuration and change the operating mode. The constructor subscribes to the service's
 * DeviceChanged and MeasurementStateChanged events and reads the initial values; the handlers pull
 * fresh values, and each property setter re-queries the four state-dependent commands. Device
 * selection flows one way: SelectedDevice and SelectDeviceInterfaceCommand call the service, the
 * service raises DeviceChanged, and the handler updates DeviceInterface. Dispose removes both
 * subscriptions.
 */
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices;
using TelneVia.Devices.Ens21x;
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using static TelneVia.Devices.Ens21x.Ens21x;

namespace TelneVia.Ens21xDashboard.ViewModels
{
    /// <summary>
    /// View-Model base for accessing and changing the Ens21x device interface.
    /// </summary>
    public class DeviceInterfaceViewModelBase : ViewModelBase
    {

        #region "Service Properties"

        internal IDeviceService DeviceService { get; private set; }
        protected INotificationService NotificationService { get; private set; }
        protected IDialogService DialogService { get; private set; }

        #endregion "Service Properties"


        #region "Public Properties"

        /// <summary>
        /// The explicit cast to DeviceManager reaches its ObservableCollection, and it throws if
        /// the shared manager is of another type.
        /// </summary>
        public ObservableCollection<Ens21x> Devices => ((DeviceManager<Ens21x>)Ens21x.SharedDeviceManager).Devices;
        /// <summary>
        /// Lock object registered for Devices, so WPF takes it when its views access the
        /// collection.
        /// </summary>
        private object devicesLock = new object();

        /// <summary>
        /// Assigned once in the constructor from the service, so bindings follow that object's own
        /// change notifications.
        /// </summary>
        public BridgeInfo BridgeInfo { get; }

        /// <summary>
        /// Get/set the active device interface.
        /// </summary>
        public Ens21x DeviceInterface
        {
            get => deviceInterface;
            protected set
            {
                // SetProperty returns true only on a real change, so commands and SelectedDevice
                // are refreshed only then.
                if (SetProperty(ref deviceInterface, value))
                {
                    // Raise CanExecuteChanged events
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    SetOpModeCommand.RaiseCanExecuteChangedDispatched();

                    // SelectedDevice has no field of its own and reads DeviceInterface, so its
                    // change must be announced here for the combo box binding to update.
                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }
        private Ens21x deviceInterface;

        /// <summary>
        /// Indicates whether the device interface is currently measuring or not.
        /// </summary>
        public bool IsMeasuring
        {
            get => isMeasuring;
            protected set
            {
                // The start and stop commands' CanExecute depend on this value, so the commands
                // are re-queried when it changes.
                if (SetProperty(ref isMeasuring, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    SetOpModeCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }
        public bool isMeasuring;

        // For user controls
        /// <summary>
        /// User control wrapper.
        /// </summary>
        /// Prevents exception thrown from SelectedItem's value binding if DeviceInterface.
        /// is null and combobox.IsSynchronizedWithCurrentItem is true
        /// Ref.: (1) https://stackoverflow.com/questions/8880582/wpf-combobox-throws-object-reference-not-set-to-an-instance-of-an-object-after, (2) https://stackoverflow.com/questions/3019185/wpf-setting-combobox-selected-item-to-null
        public Ens21x SelectedDevice
        {
            get => DeviceInterface;
            // Setting does not assign DeviceInterface directly. The service switches devices and
            // raises DeviceChanged, and OnDeviceChanged then updates DeviceInterface and this
            // property. In DeviceService, null invalidates the current device.
            set => DeviceService.SelectDeviceInterface(value);
        }

        #endregion "Public Properties"


        #region "Commands"

        /// <summary>
        /// Selects the device interface device.
        /// </summary>
        public DelegateCommand<Ens21x> SelectDeviceInterfaceCommand => selectDeviceInterfaceCommand ??= new DelegateCommand<Ens21x>(DeviceService.SelectDeviceInterface);
        private DelegateCommand<Ens21x> selectDeviceInterfaceCommand;

        /// <summary>
        /// Starts measurement.
        /// </summary>
        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand => startMeasurementCommand ??= new DelegateCommand<MeasurementTimerMode>(DeviceService.StartMeasurement, timerMode => DeviceInterface != null && !IsMeasuring);
        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand;

        /// <summary>
        /// Stops measurement.
        /// </summary>
        public DelegateCommand StopMeasurementCommand => stopMeasurementCommand ??= new DelegateCommand(DeviceService.StopMeasurement, () => DeviceInterface != null && IsMeasuring);
        private DelegateCommand stopMeasurementCommand;

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        public DelegateCommand WriteConfigCommand => writeConfigCommand ??= new DelegateCommand(DeviceService.WriteConfig, () => DeviceInterface != null);
        private DelegateCommand writeConfigCommand;

        /// <summary>
        /// Sets the operating mode.
        /// </summary>
        public DelegateCommand<OperatingMode> SetOpModeCommand => setOpModeCommand ??= new DelegateCommand<OperatingMode>(ExecuteSetOpModeCommand, opMode => DeviceInterface != null);
        private DelegateCommand<OperatingMode> setOpModeCommand;

        #endregion "Commands"


        #region "Constructor"

        public DeviceInterfaceViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService, INotificationService notificationService, IDialogService dialogService, IDeviceService deviceService) : base(assemblyInfoService, helpService)
        {
            DeviceService = deviceService;
            NotificationService = notificationService;
            DialogService = dialogService;

            // Registers devicesLock for Devices, so WPF locks on it when reading the collection.
            BindingOperations.EnableCollectionSynchronization(Devices, devicesLock);

            // Subscribe to device events
            DeviceService.DeviceChanged += OnDeviceChanged;
            DeviceService.MeasurementStateChanged += OnMeasurementStateChanged;

            // The values are read after subscribing, so a change raised in between still reaches
            // the handlers.
            BridgeInfo = DeviceService.GetBridgeInfo();
            DeviceInterface = DeviceService.GetDeviceInterface();
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        #endregion "Constructor"


        #region "Event Handling"

        /// <summary>
        /// Handles any clean-up operations that need to take place before shutdown.
        /// </summary>
        public virtual void Dispose()
        {
            // If these handlers stay attached, the service keeps this view model reachable and
            // keeps calling it.
            DeviceService.DeviceChanged -= OnDeviceChanged;
            DeviceService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }

        #endregion "Event Handling"


        #region "Commands and Services"

        /// <summary>
        /// Pulls the value from the service because the events carry only EventArgs.Empty.
        /// </summary>
        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            DeviceInterface = DeviceService.GetDeviceInterface();
        }

        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        protected virtual void ExecuteSetOpModeCommand(OperatingMode opMode)
        {
            if (DeviceInterface != null)
            {
                // Nothing happens when the device is already in the requested mode, so the
                // measurement state is left alone.
                if (DeviceInterface.Mode != opMode)
                {
                    // Update operation mode and keep track of in-progress measurements
                    DeviceInterface.SetOperatingMode(opMode);

                    // Keeps the service's measuring state in step: IDLE stops and ACTIVE starts a
                    // measurement in manual timer mode, and other modes only change the device
                    // mode. DeviceService sets ACTIVE or IDLE again inside these calls.
                    switch (opMode)
                    {
                        case OperatingMode.IDLE:
                            DeviceService.StopMeasurement();
                            break;
                        case OperatingMode.ACTIVE:
                            DeviceService.StartMeasurement(MeasurementTimerMode.Manual);
                            break;
                    }
                }
            }
        }

        #endregion "Commands and Services"

    }
}
