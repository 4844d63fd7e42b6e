/*
 * Base view model that mirrors the device service's current device and measurement state and
 * exposes device commands for binding. The constructor subscribes to DeviceChanged,
 * DeviceAfterInit and MeasurementStateChanged and then copies the current state; each state change
 * re-evaluates the start, stop, write and calibrate commands. UI settings such as moving average,
 * sample count and measurement interval are held here and reach the device only when a measurement
 * starts. Device selection goes through the service, and the new device flows back through
 * DeviceChanged. Dispose removes the subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using TelneVia.Common.Commands;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Devices.Ens220;
using TelneVia.Common.Services.Interfaces;
using System.Windows.Data;
using TelneVia.Ens220Dashboard.Views;
using TelneVia.Ens220Dashboard.Localization;
using System.Windows;
using TelviTia.min.Data;

namespace TelneVia.Ens220Dashboard.ViewModels
{
    public class DeviceInterfaceViewModelBase : ViewModelBase
    {

        #region ENS220 device properties

        public ObservableCollection<Ens220> Devices
        {
            // Exposes the shared manager's collection directly, so the list the UI binds to is the
            // same one DeviceService watches.
            get { return Ens220.SharedDeviceManager.Devices; }
        }

        public BridgeInfo BridgeInfo { get; }

        private Ens220 deviceInterface;

        public Ens220 DeviceInterface
        {
            get { return deviceInterface; }
            protected set
            {
                // Only a real change re-evaluates the commands and raises SelectedDevice, whose
                // getter returns this value.
                if(SetProperty(ref deviceInterface, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    CalibrateHeightDifferenceCommand.RaiseCanExecuteChangedDispatched();
                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }

        public bool isMeasuring;

        public bool IsMeasuring
        {
            get { return isMeasuring; }
            protected set
            {
                if (SetProperty(ref isMeasuring, value))
                {
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    CalibrateHeightDifferenceCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }

        public Ens220 SelectedDevice
        {
            get
            {
                return DeviceInterface;
            }
            set
            {
                // The setter stores nothing. The service either ignores a device with the same
                // Serial or replaces the interface, and the change comes back through
                // DeviceChanged to update DeviceInterface and SelectedDevice.
                DeviceService.SelectDeviceInterface(value);
            }
        }

        private bool enableMovingAverage;

        public bool EnableMovingAverage
        {
            get { return enableMovingAverage; }
            set { SetProperty(ref enableMovingAverage, value); }
        }

        private Ens220.MovingAverageSamples movingAverageSamples;

        public Ens220.MovingAverageSamples MovingAverageSamples
        {
            get { return movingAverageSamples; }
            set { SetProperty(ref movingAverageSamples, value); }
        }

        private StandbyTimeDelay measurementInterval;

        public StandbyTimeDelay MeasurementInterval
        {
            get { return measurementInterval; }
            set { SetProperty(ref measurementInterval, value); }
        }

        private double measurementLoggerIntervalMs;

        public double MeasurementLoggerIntervalMs
        {
            get { return measurementLoggerIntervalMs; }
            set
            {
                SetProperty(ref measurementLoggerIntervalMs, value);
                // The logger gets the value even when SetProperty reports no change, converted
                // from milliseconds to seconds; for example, 100 becomes 0.1.
                if (DeviceInterface != null && DeviceInterface.Logger != null)
                {
                    DeviceInterface.Logger.Interval = value / 1000d;
                }
            }
        }

        #endregion ENS220 device properties

        #region ENS220 device commands

        private DelegateCommand<Ens220> selectDeviceInterfaceCommand;
        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand;
        private DelegateCommand stopMeasurementCommand;
        private DelegateCommand writeConfigCommand;
        private DelegateCommand calibrateHeightDifferenceCommand;

        public DelegateCommand<Ens220> SelectDeviceInterfaceCommand
        {
            get
            {
                // Bound straight to the service method, so selection through this command follows
                // the same Serial rules as SelectedDevice.
                return selectDeviceInterfaceCommand ?? (selectDeviceInterfaceCommand = new DelegateCommand<Ens220>(DeviceService.SelectDeviceInterface));
            }
        }

        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand
        {
            get
            {
                // CanExecute checks only for a device and the idle state; the service additionally
                // requires the device to be initialized.
                return startMeasurementCommand ?? (startMeasurementCommand = new DelegateCommand<MeasurementTimerMode>(
                    ExecuteStartMeasurement,
                    timerMode => DeviceInterface != null && IsMeasuring == false));
            }
        }

        public DelegateCommand StopMeasurementCommand
        {
            get
            {
                return stopMeasurementCommand ?? (stopMeasurementCommand = new DelegateCommand(
                    DeviceService.StopMeasurement,
                    () => DeviceInterface != null && IsMeasuring == true));
            }
        }

        public DelegateCommand WriteConfigCommand
        {
            get
            {
                return writeConfigCommand ?? (writeConfigCommand = new DelegateCommand(
                    ExecuteWriteConfig,
                    () => DeviceInterface != null));
            }
        }

        public DelegateCommand CalibrateHeightDifferenceCommand
        {
            get
            {
                return calibrateHeightDifferenceCommand ?? (calibrateHeightDifferenceCommand = new DelegateCommand(
                    DeviceService.CalibrateHeightDifference,
                    () => DeviceInterface != null && IsMeasuring == false));
            }
        }

        #endregion ENS220 device commands

        #region Services

        internal IDeviceService DeviceService { get; private set; }

        protected INotificationService NotificationService { get; private set; }

        protected IDialogService DialogService { get; private set; }

        #endregion Services


        private object devicesLock = new object();

        public DeviceInterfaceViewModelBase(
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService,
            INotificationService notificationService,
            IDialogService dialogService,
            IDeviceService deviceService
            ) : base(assemblyInfoService, helpService)
        {
            DeviceService = deviceService;
            NotificationService = notificationService;
            DialogService = dialogService;

            // Registers a lock with WPF so that bound views can follow changes to the shared
            // device collection made from threads other than the UI thread.
            BindingOperations.EnableCollectionSynchronization(Devices, devicesLock);


            DeviceService.DeviceChanged += OnDeviceChanged;
            DeviceService.DeviceAfterInit += OnDeviceAfterInit;
            DeviceService.MeasurementStateChanged += OnMeasurementStateChanged;

            // Copying the state after subscribing picks up whatever the service already holds, and
            // every later change arrives as an event.
            BridgeInfo = DeviceService.GetBridgeInfo();
            DeviceInterface = DeviceService.GetDeviceInterface();
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        public virtual void Dispose()
        {
            // Unsubscribes so the service stops calling into this instance.
            DeviceService.DeviceChanged -= OnDeviceChanged;
            DeviceService.DeviceAfterInit -= OnDeviceAfterInit;
            DeviceService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }

        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            DeviceInterface = DeviceService.GetDeviceInterface();

            // Reapplies the UI logger interval to the newly assigned device, converting
            // milliseconds to seconds as the property setter does.
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                DeviceInterface.Logger.Interval = MeasurementLoggerIntervalMs / 1000d;
            }
        }

        protected virtual void OnDeviceAfterInit(object sender, EventArgs e)
        {
        }

        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        protected virtual void ExecuteStartMeasurement(MeasurementTimerMode timerMode)
        {
            // The options are built fresh on each start from the current UI properties.
            // MeasurementInterval's numeric enum value is passed as TargetIntervalMs.
            DeviceService.StartMeasurement(new MeasurementOptions()
            {
                TimerMode = timerMode,
                EnableMovingAverage = EnableMovingAverage,
                MovingAverageSamples = MovingAverageSamples,
                TargetIntervalMs = (int)MeasurementInterval

            });
        }

        protected virtual void ExecuteWriteConfig()
        {
            // A running measurement is stopped first, through the command so that its own
            // CanExecute rule applies, before the configuration is written.
            if (StopMeasurementCommand.CanExecute())
            {
                StopMeasurementCommand.Execute();
            }
            DeviceService.WriteConfig();
        }
    }
}
