using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;

using TelviTia.min.Data;
using TelviTia.Shepherd.Logging;

using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices;
using TelneVia.Devices.Apc1;

namespace TelneVia.Apc1Dashboard.Services
{
    /// <summary>
    /// This service provides a USB connection to the APC1 USV bridge.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Gets or sets the <see cref="TelneVia.Devices.Apc1.Apc1"/> object that serves as interface for the device.
        /// </summary>
        private Apc1 deviceInterface;
        protected Apc1 DeviceInterface { get => deviceInterface; private set
            {
                if (!Equals(deviceInterface, value))
                {
                    deviceInterface = value;
                    DeviceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the APC1 measurement currently running.
        /// </summary>
        private bool isMeasuring;
        protected bool IsMeasuring { get => isMeasuring; private set
            {
                if (!Equals(isMeasuring, value))
                {
                    isMeasuring = value;
                    MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets information about the current bridge and sensor, such as firmware version, etc.
        /// </summary>
        protected BridgeInfo BridgeInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a device is connected and initialized.
        /// </summary>
        protected bool IsInitialized => BridgeInfo.IsInitialized;
        private INotificationService NotificationService { get; }
        private IDialogService DialogService { get; }
        private IDataCacheService DataCacheService { get; }

        public event EventHandler DeviceChanged;
        public event EventHandler MeasurementStateChanged;
        public event EventHandler MeasurementDataUpdated;

        private DispatcherTimer timerMeasurement = new DispatcherTimer(DispatcherPriority.Render);

        /// <summary>
        /// Gets or sets the interval for the measurements that are polled from the device.
        /// </summary>
        private TimeSpan MeasurementUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceService"/> class.
        /// </summary>
        /// <param name="notificationService"><see cref="INotificationService"/> instance that is used to show 
        /// notifications in the GUI.</param>
        /// <param name="dialogService"><see cref="IDialogService"/> instance that is used to show dialog boxes 
        /// in the GUI.</param>
        /// <param name="dataCacheService"><see cref="IDataCacheService"/> instance that is used to create data buffers.
        /// in the GUI.</param>
        public DeviceService(INotificationService notificationService, IDialogService dialogService, IDataCacheService dataCacheService)
        {
            NotificationService = notificationService;
            DialogService = dialogService;
            DataCacheService = dataCacheService;

            BridgeInfo = new BridgeInfo();
            BridgeInfo.Reset();

            timerMeasurement.Interval = MeasurementUpdateInterval;
            timerMeasurement.Tick += (s, e) => { DeviceInterface?.MeasurementUpdate(); };
        }

        /// <summary>
        /// Initializes the device service and connects to a device if any device available.
        /// </summary>
        public virtual void Initialize()
        {
            Apc1.SharedDeviceManager.AutoRemoveZombies = true;
            Apc1.SharedDeviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
            SelectDeviceInterface(Apc1.SharedDeviceManager.Devices.FirstOrDefault());
        }

        /// <summary>
        /// Initializes the specified device, e.g. the data cache service is used here to create a buffer for each 
        /// reading that the device provides.
        /// </summary>
        /// <param name="device"><see cref="Apc1"/> instance to initialize.</param>
        /// <returns><see langword="true"/> if initialization succeeded, otherwise <see langword="false"/>.</returns>
        protected virtual bool InitializeDeviceInterface(Apc1 device)
        {
            BridgeInfo.Reset();

            try
            {
                DeviceInterface = device;
                if (string.IsNullOrEmpty(DeviceInterface.FirmwareVersion))
                {
                    DeviceInterface.Init(false); // this may throw for devices currently used in another application instance
                }
                DataCacheService.ClearDataBuffers();
                DataCacheService.InitializeDataBuffers(DeviceInterface);
                DataCacheService.StartCapturingAll();
                RestoreDeviceDefaults();

                DeviceInterface.NewData += DeviceInterface_NewData;
                BridgeInfo.IsInitialized = true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                InvalidateDeviceInterface();
            }
            return BridgeInfo.IsInitialized;
        }

        /// <summary>
        /// Uninitializes the current device interface.
        /// </summary>
        protected virtual void InvalidateDeviceInterface()
        {
            DataCacheService.StopCapturingAll();
            StopMeasurement();
            timerMeasurement.Stop();
            IsMeasuring = false;
            if (DeviceInterface != null)
            {
                DeviceInterface.NewData -= DeviceInterface_NewData;
                DeviceInterface = null;
            }
            BridgeInfo.Reset();
        }

        /// <summary>
        /// Selects the specified <see cref="TelneVia.Devices.Apc1.Apc1"/> instance as current device interface,
        /// or <see langword="null"/> to uninitialize the current interface.
        /// </summary>
        /// <param name="device"><see cref="TelneVia.Devices.Apc1.Apc1"/> instance to initialize.</param>
        public virtual void SelectDeviceInterface(Apc1 device)
        {
            if (device == null)
            {
                InvalidateDeviceInterface();
                return;
            }
            if (DeviceInterface == null || !(DeviceInterface.Serial.Equals(device.Serial)))
            {
                InvalidateDeviceInterface();
                InitializeDeviceInterface(device);
            }
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Apc1 device in e.NewItems)
                    {
                        if (device != null && DeviceInterface == null)
                        {
                            SelectDeviceInterface(device);
                            break;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Apc1 device in e.OldItems)
                    {
                        if (device != null && DeviceInterface != null && DeviceInterface.Serial.Equals(device.Serial))
                        {
                            SelectDeviceInterface(Apc1.SharedDeviceManager.Devices.FirstOrDefault());
                            break;
                        }
                    }
                    break;
            }
        }

        private void DeviceInterface_NewData()
        {
            foreach (var buffer in DataCacheService.GetDataCacheBuffers())
            {
                buffer.Update();
            }
            MeasurementDataUpdated?.Invoke(this, EventArgs.Empty);
        }

        public Apc1 GetDeviceInterface() => DeviceInterface;
        public BridgeInfo GetBridgeInfo() => BridgeInfo;
        public bool GetIsMeasuring() => IsMeasuring;

        /// <summary>
        /// Restores device defaults; e.g. logger settings that are used when recording is started.
        /// </summary>
        public virtual void RestoreDeviceDefaults()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                DeviceInterface.Logger.Locale = CultureInfo.InvariantCulture;
                DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;
                DeviceInterface.Logger.Enabled = true;
                DeviceInterface.Logger.Interval = 1;
                DeviceInterface.Logger.MaxSize = 1024;
            }
        }

        /// <summary>
        /// Starts the APC1 measurement in streaming mode.
        /// </summary>
        public virtual void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual)
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring)
            {
                bool hostTimerMode = timerMode != MeasurementTimerMode.Manual;
                try
                {
                    int deviceInterval_ms = DeviceInterface.StartMeasurement(hostTimerMode, 1000, false);

                    if (!hostTimerMode && deviceInterval_ms > 0)
                    {
                        MeasurementUpdateInterval = TimeSpan.FromMilliseconds(deviceInterval_ms);
                        timerMeasurement.Interval = MeasurementUpdateInterval;
                        timerMeasurement.Start();
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }

                IsMeasuring = DeviceInterface.MeasurementIsRunning;
            }
        }

        /// <summary>
        /// Stops the APC1 measurement.
        /// </summary>
        public virtual void StopMeasurement()
        {
            if (IsInitialized && DeviceInterface != null && IsMeasuring)
            {
                try
                {
                    timerMeasurement.Stop();
                    DeviceInterface.StopMeasurement();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }

                IsMeasuring = DeviceInterface.MeasurementIsRunning;
            }
        }

        [Obsolete("This is not supported yet.")]
        public virtual bool ResetBaselines()
        {
            return false;
        }
    }
}
