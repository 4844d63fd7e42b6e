using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

using TelviTia.min.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Devices.Ens21x;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services.Interfaces;

namespace TelneVia.Ens21xDashboard.Services
{
    public class DeviceService : IDeviceService
	{
		#region Members

		private Ens21x deviceInterface;
		private bool isMeasuring;

		private DispatcherTimer timerMeasurement = new DispatcherTimer(
            DispatcherPriority.Render);

		#endregion Members


		#region Events

		/// <summary>
		/// The <see cref="DeviceInterface"/> property value changed.
        /// NOTE: This event is a "private" event.
        /// In order to experience stable public interface and behavior, this
        /// event will never appear in the public interface (interface methods,
        /// see also https://stackoverflow.com/a/9383332) - this is a design
        /// choice for now. Even if this means a basic feature is missing.
        /// Common users of this class can poll the desired properties anytime.
		/// </summary>
		public event EventHandler DeviceChanged;

		/// <summary>
        /// The <see cref="IsMeasuring"/> property value changed.
        /// NOTE: This event is a "private" event.
        /// In order to experience stable public interface and behavior, this
        /// event will never appear in the public interface (interface methods,
        /// see also https://stackoverflow.com/a/9383332) - this is a design
        /// choice for now. Even if this means a basic feature is missing.
        /// Common users of this class can poll the desired properties anytime.
		/// </summary>
		public event EventHandler MeasurementStateChanged;

		/// <summary>
        /// New measurement data arrived and is ready to consume.
        /// </summary>
		public event EventHandler MeasurementDataUpdated;

		#endregion Events


		#region Properties

		/// <summary>
		/// Current Ens21x device instance.
		/// Setter raises <see cref="DeviceChanged"/> if value changed, otherwise nop.
		/// </summary>
		protected Ens21x DeviceInterface
		{
			get => deviceInterface;
			private set
			{
				if (!object.Equals(deviceInterface, value))
				{
					deviceInterface = value;
					DeviceChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Is Ens21x device currently measuring?
		/// Setter raises <see cref="MeasurementStateChanged"/> if value changed, otherwise nop.
		/// </summary>
		protected bool IsMeasuring
		{
			get => isMeasuring;
			private set
			{
				if (!object.Equals(isMeasuring, value))
				{
					isMeasuring = value;
					MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		protected BridgeInfo BridgeInfo { get; private set; }

		protected bool IsInitialized => BridgeInfo.IsInitialized;

		private INotificationService NotificationService { get; }

		private IDialogService DialogService { get; }

		private IDataCacheService DataCacheService { get; }

		private TimeSpan MeasurementUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(1000);

		#endregion Properties


		#region Construction and Initialization Methods

		public DeviceService(
            INotificationService notificationService,
            IDialogService dialogService,
            IDataCacheService dataCacheService)
		{
			NotificationService = notificationService;
			DialogService = dialogService;
			DataCacheService = dataCacheService;

			BridgeInfo = new BridgeInfo();
            BridgeInfo.Reset();

			timerMeasurement.Interval = MeasurementUpdateInterval;
			timerMeasurement.Tick += (s, e) => DeviceInterface?.MeasurementUpdate();
		}

		public virtual void Initialize()
        {
            Ens21x.SharedDeviceManager.AutoRemoveZombies = true;
            Ens21x.SharedDeviceManager.Devices.CollectionChanged += Devices_CollectionChanged;

            SelectDeviceInterface(Ens21x.SharedDeviceManager.Devices.FirstOrDefault());
        }

        protected virtual bool InitializeDeviceInterface(Ens21x device)
        {
            BridgeInfo.Reset();

            try
            {
                DeviceInterface = device;

                if (DeviceInterface != null && !DeviceInterface.Inited)
                    DeviceInterface.Init(false);

                DataCacheService.ClearDataBuffers();
                DataCacheService.InitializeDataBuffers(DeviceInterface);
                DataCacheService.StartCapturingAll();

                RestoreDeviceDefaults();

                DeviceInterface.NewData += DeviceInterface_NewData;

                BridgeInfo.ChipType = DeviceInterface.ChipType;
                BridgeInfo.IsInitialized = true;
            }
            catch (Exception ex)
            {
            	Log.Exception(ex);
            	InvalidateDeviceInterface();
            }

			return BridgeInfo.IsInitialized;
        }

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

        public virtual void SelectDeviceInterface(Ens21x device)
        {
            if (device == null)
            {
                // remove subscriptions
                InvalidateDeviceInterface();
            }
            else
            {
                if (DeviceInterface == null || !DeviceInterface.Serial.Equals(device.Serial))
                {
                    // remove subscriptions
                    InvalidateDeviceInterface();

                    // create subscriptions
                    InitializeDeviceInterface(device);
                }
            }
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newDevice in e.NewItems)
                    {
                        if (newDevice is Ens21x ensDevice && DeviceInterface == null)
                        {
                            SelectDeviceInterface(ensDevice);
                            break;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldDevice in e.OldItems)
                    {
                        if (oldDevice is Ens21x ensDevice && DeviceInterface != null && DeviceInterface.Serial.Equals(ensDevice.Serial))
                        {
                            // remove subscriptions, then take over the next device if one is left
                            SelectDeviceInterface(Ens21x.SharedDeviceManager.Devices.FirstOrDefault());
                            break;
                        }
                    }
                    break;
            }
        }

		private void DeviceInterface_NewData()
        {
            // update series
			foreach (var s in DataCacheService.GetDataCacheBuffers())
	        	s.Update();

            MeasurementDataUpdated?.Invoke(this, EventArgs.Empty);
        }

		#endregion Construction and Initialization Methods


		#region Device Control & Info Methods

		/// <see cref="IDeviceService.GetDeviceInterface"/>
		public Ens21x GetDeviceInterface() => DeviceInterface;

		/// <see cref="IDeviceService.GetBridgeInfo"/>
		public BridgeInfo GetBridgeInfo() => BridgeInfo;

		/// <see cref="IDeviceService.GetIsMeasuring"/>
		public bool GetIsMeasuring() => IsMeasuring;

		/// <see cref="IDeviceService.RestoreDeviceDefaults"/>
		public virtual void RestoreDeviceDefaults()
		{
			if (DeviceInterface is object && DeviceInterface.Logger is object)
			{
				DeviceInterface.Logger.Locale = System.Globalization.CultureInfo.InvariantCulture;
				DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;
				DeviceInterface.Logger.Enabled = true;
				DeviceInterface.Logger.Interval = 1;
				DeviceInterface.Logger.MaxSize = 2048;
			}
		}

		/// <see cref="IDeviceService.LoadConfig"/>
        [Obsolete("This is not supported yet.")]
		public virtual void LoadConfig(string path)
		{
		}

		/// <see cref="IDeviceService.WriteConfig"/>
		public virtual void WriteConfig()
		{
			if (IsInitialized && DeviceInterface is object)
			{
				DeviceInterface.WriteConfig();
			}
		}

		/// <see cref="IDeviceService.StartMeasurement"/>
		public virtual void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual)
		{
			if (IsInitialized && DeviceInterface is object && IsMeasuring == false)
			{
                var useTimer = timerMode != MeasurementTimerMode.Manual;

				try
				{
					DeviceInterface.SetOperatingMode(Ens21x.OperatingMode.ACTIVE);

					// Start measurement and check if timer-based measurement should be used to retrieve measurement data from device.
					var measurementInterval = DeviceInterface.StartMeasurement(useTimer);

	                if (useTimer == false && measurementInterval > 0)
					{
						MeasurementUpdateInterval = TimeSpan.FromMilliseconds(measurementInterval);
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

		/// <see cref="IDeviceService.StopMeasurement"/>
		public virtual void StopMeasurement()
		{
			if (IsInitialized && DeviceInterface is object && IsMeasuring == true)
			{
				try
				{
					timerMeasurement.Stop();

					DeviceInterface.StopMeasurement();
					DeviceInterface.SetOperatingMode(Ens21x.OperatingMode.IDLE);
				}
				catch (Exception ex)
				{
					Log.Exception(ex);
				}

				IsMeasuring = DeviceInterface.MeasurementIsRunning;
			}
		}

		#endregion Device Control & Info Methods
	}
}
