/*
 * Shared base for view models that work with the connected sensor. Device selection, measurement
 * start and stop, baseline reset and the operating mode all go through an injected device service.
 * The service raises DeviceChanged and MeasurementStateChanged. The handlers read the new state
 * back into DeviceInterface and IsMeasuring, whose setters re-query every command's CanExecute.
 * Dispose must detach these handlers when the view model is discarded.
 */
using TelneVia.Apc1Dashboard.Localization;
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices;
using TelneVia.Devices.Apc1;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace TelneVia.Apc1Dashboard.ViewModels
{
    /// <summary>
    /// Base class for view models that need access to the device interface.
    /// </summary>
    public class DeviceInterfaceViewModelBase : ViewModelBase
    {
        #region Private Members

        private Apc1 deviceInterface;
        public Boolean isMeasuring;

        private DelegateCommand<Apc1> selectDeviceInterfaceCommand;
        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand;
        private DelegateCommand stopMeasurementCommand;
        private DelegateCommand resetBaselinesCommand;
        private DelegateCommand<Apc1.OperatingMode> setOpModeCommand;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets a collection of all recently discovered devices.
        /// </summary>
        public ObservableCollection<Apc1> Devices
        {
            // Every instance returns the same collection, owned by the shared device manager. The
            // cast throws InvalidCastException if that manager is not a DeviceManager<Apc1>.
            get { return ((DeviceManager<Apc1>)Apc1.SharedDeviceManager).Devices; }
        }

        /// <summary>
        /// Get informations about the bridge
        /// </summary>
        public BridgeInfo BridgeInfo { get; }

        /// <summary>
        /// Gets or sets the currently connected device interface.
        /// </summary>
        public Apc1 DeviceInterface
        {
            get
            {
                return deviceInterface;
            }
            protected set
            {
                // SetProperty returns true only when the value actually changed, so the commands
                // are re-queried only on a real change. This setter runs from the constructor and
                // from OnDeviceChanged.
                if (SetProperty(ref deviceInterface, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    ResetBaselinesCommand.RaiseCanExecuteChangedDispatched();
                    SetOpModeCommand.RaiseCanExecuteChangedDispatched();
                    // Need to raise the OnPropertyChange event here, because the SelectedDevice
                    // property can be changed by the Combobox in the MainWindow indipendently of
                    // the DeviceInterface property. Therefore we have to make sure that the
                    // properties are bound correctly to each other.
                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }

        /// <summary>
        /// Get or sets the indicator if a measurement is currently running
        /// </summary>
        public Boolean IsMeasuring
        {
            get
            {
                return isMeasuring;
            }
            protected set
            {
                // All four command predicates read IsMeasuring, so each one has to be re-evaluated
                // when it flips.
                if (SetProperty(ref isMeasuring, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    ResetBaselinesCommand.RaiseCanExecuteChangedDispatched();
                    SetOpModeCommand.RaiseCanExecuteChangedDispatched();
                }
            }            
        }

        /// <summary>
        /// Gets or sets the currently selected device interface that will be used to connect
        /// with the device if connected.
        /// </summary>
        public Apc1 SelectedDevice
        {
            // SelectedDevice has no storage of its own and simply mirrors DeviceInterface.
            get { return DeviceInterface; }
            // Setting only asks the service to switch devices. The new value appears after the
            // service raises DeviceChanged, which runs OnDeviceChanged, then the DeviceInterface
            // setter, then the SelectedDevice notification. Until then the getter returns the
            // previous device.
            set { DeviceService.SelectDeviceInterface(value); }
        }

        /// <summary>
        /// Gets the command that is executed to select a device interface.
        /// </summary>
        public DelegateCommand<Apc1> SelectDeviceInterfaceCommand
        {
            get
            {
                // The command parameter goes straight to the service, and with no predicate the
                // command is always enabled.
                return selectDeviceInterfaceCommand ?? (selectDeviceInterfaceCommand = new DelegateCommand<Apc1>(DeviceService.SelectDeviceInterface));
            }
        }

        /// <summary>
        /// Gets the command that is executed to start a measurement.
        /// </summary>
        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand
        {
            get
            {
                // The predicate ignores the timer mode. Start is allowed whenever a device is
                // connected and idle.
                return startMeasurementCommand ?? (startMeasurementCommand = new DelegateCommand<MeasurementTimerMode>(DeviceService.StartMeasurement,
                    timerMode =>
                    {
                        return DeviceInterface != null && !IsMeasuring;
                    }));
            }
        }

        /// <summary>
        /// Gets the command that is executed to stop a measurement.
        /// </summary>
        public DelegateCommand StopMeasurementCommand
        {
            get
            {
                // This is the reverse of the start condition, so at most one of start and stop is
                // enabled at a time.
                return stopMeasurementCommand ?? (stopMeasurementCommand = new DelegateCommand(DeviceService.StopMeasurement,
                    () =>
                    {
                        return DeviceInterface != null && IsMeasuring;
                    }));
            }
        }

        /// <summary>
        /// Gets the command that is executed to reset the device's baselines.
        /// </summary>
        public DelegateCommand ResetBaselinesCommand
        {
            get
            {
                // A baseline reset is allowed only while no measurement runs.
                return resetBaselinesCommand ?? (resetBaselinesCommand = new DelegateCommand(ExecuteResetBaseLines,
                    () =>
                    {
                        return DeviceInterface != null && !IsMeasuring;
                    }));
            }
        }

        /// <summary>
        /// Gets the command that is to set the device's operating mode.
        /// </summary>
        public DelegateCommand<Apc1.OperatingMode> SetOpModeCommand
        {
            get
            {
                // Unlike the reset, a mode change is allowed during a measurement; it needs only a
                // connected device.
                return setOpModeCommand ?? (setOpModeCommand = new DelegateCommand<Apc1.OperatingMode>(ExecuteSetOpModeCommand,
                    opMode =>
                    {
                        return DeviceInterface != null;
                    }));
            }
        }

        internal IDeviceService DeviceService { get; private set; }
        protected INotificationService NotificationService { get; private set; }
        protected IDialogService DialogService { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// This field initializer runs before the constructor body, so the lock exists when it is
        /// registered with WPF below.
        /// </summary>
        private object devicesLock = new object();

        /// <summary>
        /// Constructor of the class TelneVia.Apc1Dashboard.ViewModels.DeviceInterfaceViewModelBase.
        /// </summary>
        /// <param name="assemblyInfoService"></param>
        /// <param name="helpService"></param>
        /// <param name="notificationService"></param>
        /// <param name="dialogService"></param>
        /// <param name="deviceService"></param>
        public DeviceInterfaceViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService, INotificationService notificationService, IDialogService dialogService, IDeviceService deviceService) : base(assemblyInfoService, helpService)
        {
            DeviceService = deviceService;
            NotificationService = notificationService;
            DialogService = dialogService;
            // Registers devicesLock with WPF, which takes this lock whenever it reads Devices for
            // binding.
            BindingOperations.EnableCollectionSynchronization(Devices, devicesLock);
            // Both events are subscribed before the initial state is read, so a change the service
            // raises in between still reaches the handlers.
            DeviceService.DeviceChanged += OnDeviceChanged;
            DeviceService.MeasurementStateChanged += OnMeasurementStateChanged;
            // Initialize properties with values from common device service
            BridgeInfo = DeviceService.GetBridgeInfo();
            // Going through the property setters creates the commands and raises their
            // CanExecuteChanged; a measurement that is already running is shown at once.
            DeviceInterface = DeviceService.GetDeviceInterface();
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        /// <summary>
        /// Detaches from the service events. Until this runs, the service's handler lists keep this
        /// instance reachable and it keeps reacting to device changes.
        /// </summary>
        public virtual void Dispose()
        {
            DeviceService.DeviceChanged -= OnDeviceChanged;
            DeviceService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }
        #endregion Constructors
        #region Protected Methods

        /// <summary>
        /// Invoked if device changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            // The event carries no data, so the current device is read back from the service.
            DeviceInterface = DeviceService.GetDeviceInterface();
        }

        /// <summary>
        /// Invoked if measurement state changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            // Measurement state is also pulled from the service, and the IsMeasuring setter then
            // refreshes the commands.
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        protected virtual void ExecuteResetBaseLines()
        {
            // The service reports the result as a bool, and each outcome shows its own
            // notification under the same title.
            bool success = DeviceService.ResetBaselines();

            if (success)
            {
                NotificationService.Success(Strings.ResetBaselinesMessageSuccess, Strings.ResetBaselinesMessageTitle);
            }
            else
            {
                NotificationService.Error(Strings.ResetBaselinesMessageFailure, Strings.ResetBaselinesMessageTitle);
            }
        }

        protected virtual void ExecuteSetOpModeCommand(Apc1.OperatingMode opMode)
        {
            // Skips the call when no device is connected or the device is already in the requested
            // mode.
            if (DeviceInterface != null && DeviceInterface.OpMode != opMode)
            {
                DeviceInterface.SetOperatingMode(opMode, false);
                // The stop request comes after the device is switched to IDLE, so any running
                // measurement ends and IsMeasuring updates through MeasurementStateChanged.
                if (opMode == Apc1.OperatingMode.IDLE)
                {
                    DeviceService.StopMeasurement();
                }
            }
        }
        #endregion Protected Methods
    }
}
