/*
 * Owns the single active ENS220 device interface: it picks a device from the shared device
 * manager, initializes it, rebuilds the data cache buffers for it, and tears it down when the
 * device goes away. Changes to the device list drive both selection and co-device attach or
 * detach, and measurement start and stop are guarded by the initialized and measuring state. Each
 * device NewData event updates every cache buffer and is re-raised as MeasurementDataUpdated; in
 * manual timer mode a dispatcher timer polls the device instead. DeviceChanged, DeviceAfterInit
 * and MeasurementStateChanged let the view models mirror this state.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using TelviTia.min.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices;
using TelneVia.Devices.Ens220;
using TelneVia.Ens220Dashboard.Localization;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.Services.Interfaces;

namespace TelneVia.Ens220Dashboard.Services
{
  public class DeviceService : IDeviceService
  {
    private Ens220 deviceInterface;
    private bool isMeasuring;

    /// <summary>
    /// Device interface instance
    /// </summary>
    protected Ens220 DeviceInterface
    {
      get
      {
        return this.deviceInterface;
      }
      // Raises DeviceChanged only when the reference actually changes, so assigning the same
      // object again triggers no listener refresh.
      private set
      {
        if (!object.Equals(this.deviceInterface, value))
        {
          this.deviceInterface = value;
          DeviceChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Returns true while measurement is active
    /// </summary>
    protected bool IsMeasuring
    {
      get
      {
        return this.isMeasuring;
      }
      // MeasurementStateChanged fires only on a real transition, and listeners read the new value
      // back through GetIsMeasuring.
      private set
      {
        if (!object.Equals(this.isMeasuring, value))
        {
          this.isMeasuring = value;
          MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Reference to BridgeInfo object
    /// </summary>
    protected BridgeInfo BridgeInfo { get; private set; }

    /// <summary>
    /// Returns true after initializing the <see cref="DeviceInterface"/>
    /// </summary>
    protected bool IsInitialized => this.BridgeInfo.IsInitialized;

    /// <summary>
    /// Represents a notification service used to display notifications.
    /// </summary>
    private INotificationService NotificationService { get; }

    /// <summary>
    /// Represents a dialog service used to display dialogs.
    /// </summary>
    private IDialogService DialogService { get; }

    /// <summary>
    /// Represents a data cache service holding the measurement buffers.
    /// </summary>
    private IDataCacheService DataCacheService { get; }

    /// <summary>
    /// Stopwatch timer for measurement control (1s)
    /// </summary>
    private DispatcherTimer timerMeasurement = new DispatcherTimer(DispatcherPriority.Render);
    /// <summary>
    /// Starts at one second, but StartMeasurement replaces it with the interval the device returns
    /// when a manual-mode measurement starts.
    /// </summary>
    private TimeSpan MeasurementUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(1000);

    public event EventHandler DeviceChanged;
    public event EventHandler DeviceAfterInit;
    public event EventHandler MeasurementStateChanged;
    public event EventHandler MeasurementDataUpdated;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceService"/> class.
    /// </summary>
    public DeviceService(INotificationService notificationService, IDialogService dialogService, IDataCacheService dataCacheService)
    {
      this.NotificationService = notificationService;
      this.DialogService = dialogService;
      this.DataCacheService = dataCacheService;

      this.BridgeInfo = new BridgeInfo();
      this.BridgeInfo.Reset();

      this.timerMeasurement.Interval = this.MeasurementUpdateInterval;
      // The null-conditional call turns a tick that arrives after the device was invalidated into
      // a no-op.
      this.timerMeasurement.Tick += (s, e) => this.DeviceInterface?.MeasurementUpdate();
    }

    /// <summary>
    /// Subscribing before the first selection means devices added later are picked up by
    /// Devices_CollectionChanged. With an empty list, FirstOrDefault yields null and the selection
    /// only invalidates.
    /// </summary>
    public virtual void Initialize()
    {
      Ens220.SharedDeviceManager.AutoRemoveZombies = true;
      Ens220.SharedDeviceManager.Devices.CollectionChanged += this.Devices_CollectionChanged;
      this.SelectDeviceInterface(Ens220.SharedDeviceManager.Devices.FirstOrDefault());
    }


    /// <summary>
    /// Initializes the device interface with the given device.
    /// </summary>
    protected virtual bool InitializeDeviceInterface(Ens220 device)
    {
      // Resetting first keeps IsInitialized false for the whole attempt, so the method returns
      // false if any step below throws.
      this.BridgeInfo.Reset();
      try
      {
        // Assigning raises DeviceChanged before the buffers are rebuilt, so view models already
        // hold the new device when DataBuffersChanged arrives from the next steps.
        this.DeviceInterface = device;

        if (this.DeviceInterface != null && !this.DeviceInterface.Inited)
        {
          this.DeviceInterface.Init(false);
        }

        // Clearing first is required because InitializeDataBuffers fills only an empty list. The
        // new buffers read properties of this device.
        this.DataCacheService.ClearDataBuffers();
        this.DataCacheService.InitializeDataBuffers(this.DeviceInterface);
        this.RestoreDeviceDefaults();

        // Subscribed here and removed in InvalidateDeviceInterface, which SelectDeviceInterface
        // runs before it initializes another device.
        this.DeviceInterface.NewData += this.DeviceInterface_NewData;

        this.BridgeInfo.ChipType = this.DeviceInterface.ChipType;

        this.BridgeInfo.IsInitialized = true;

        // Raised last, after IsInitialized is true, so handlers such as the main view model's
        // scenario selection see a ready device.
        this.DeviceAfterInit?.Invoke(this, EventArgs.Empty);
      }
      catch (Exception ex)
      {
        Log.Exception(ex);
        // On any failure the device is torn down completely, including clearing DeviceInterface,
        // so callers see the same state as when no device is present.
        this.InvalidateDeviceInterface();
      }

      return this.BridgeInfo.IsInitialized;
    }

    /// <summary>
    /// Invalidates the device interface.
    /// </summary>
    protected virtual void InvalidateDeviceInterface()
    {
      // Buffers stop capturing first. StopMeasurement then acts only if a measurement is marked as
      // running, and IsMeasuring is forced false afterwards whatever the device reported.
      this.DataCacheService.StopCapturingAll();

      this.StopMeasurement();
      this.timerMeasurement.Stop();
      this.IsMeasuring = false;

      if (this.DeviceInterface != null)
      {
        // Unsubscribing before dropping the reference keeps the old device from updating the
        // buffers once it is no longer selected.
        this.DeviceInterface.NewData -= this.DeviceInterface_NewData;
        this.DeviceInterface = null;
      }

      this.BridgeInfo.Reset();
    }

    public virtual void SelectDeviceInterface(Ens220 device)
    {
      // check if table is empty
      if (device == null)
      {
        this.InvalidateDeviceInterface();
        return;
      }

      // check if to re-initialize the device interface
      if (this.DeviceInterface == null || !this.DeviceInterface.Serial.Equals(device.Serial))
      {
        // A device with the same Serial as the current one is left untouched. Any other device
        // replaces it, and the old one is torn down first.
        this.InvalidateDeviceInterface();
        this.InitializeDeviceInterface(device);
      }
    }

    private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only Add and Remove are handled; any other action falls through to the default branch and
      // changes nothing.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (Ens220 d in e.NewItems)
          {
            // With no current device, the first non-null added device is selected and the
            // remaining added items are not examined.
            if (d != null && this.DeviceInterface == null)
            {
              this.SelectDeviceInterface(d);
              return;
            }
            else if (d != null && this.DeviceInterface != null &&
                (this.DeviceInterface.CoDevice == null || this.DeviceInterface.CoDevice.IsZombie))
            {
              // A device becomes the co-device only if it is not the current device itself and has
              // no co-device of its own. UpdateCoDeviceState then lets the visible name list grow
              // to all seven series.
              if (d.RawSerial != this.DeviceInterface.RawSerial && d.CoDevice == null)
              {
                this.DeviceInterface.CoDevice = d;
                this.DataCacheService.UpdateCoDeviceState(true);
              }
            }
          }
          break;

        case NotifyCollectionChangedAction.Remove:
          foreach (Ens220 d in e.OldItems)
          {
            if (d != null && this.DeviceInterface != null && this.DeviceInterface.Serial.Equals(d.Serial))
            {
              // Losing the selected device falls back to the first device still listed, or to no
              // device at all if the list is now empty.
              this.SelectDeviceInterface(Ens220.SharedDeviceManager.Devices.FirstOrDefault());
              return;
            }
            else if (d != null && this.DeviceInterface != null)
            {
              Ens220 clonedDevice = this.DeviceInterface.CoDevice;
              // A removed device that matches the co-device by RawSerial detaches it, and the
              // visible name list shrinks back to three.
              if (clonedDevice != null && d.RawSerial.Equals(clonedDevice.RawSerial))
              {
                this.DeviceInterface.CoDevice = null;
                this.DataCacheService.UpdateCoDeviceState(false);
              }
            }
          }
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Runs on every device NewData event. Every buffer is updated before MeasurementDataUpdated is
    /// raised, so listeners read the new values.
    /// </summary>
    private void DeviceInterface_NewData()
    {
      foreach (SeriesBuffer<double> b in this.DataCacheService.GetDataCacheBuffers())
      {
        b.Update();
      }

      this.MeasurementDataUpdated?.Invoke(this, EventArgs.Empty);
    }

    public Ens220 GetDeviceInterface()
    {
      return this.DeviceInterface;
    }

    public BridgeInfo GetBridgeInfo()
    {
      return this.BridgeInfo;
    }

    public bool GetIsMeasuring()
    {
      return this.IsMeasuring;
    }

    /// <summary>
    /// Sets default values to the current device's logger configuration.
    /// </summary>
    public virtual void RestoreDeviceDefaults()
    {
      if (this.DeviceInterface != null && this.DeviceInterface.Logger != null)
      {
        // Logs use the invariant culture with a dot as decimal separator. These values are applied
        // on every device initialization and again by the dashboard reset.
        this.DeviceInterface.Logger.Locale = CultureInfo.InvariantCulture;
        this.DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;

        // enable csv logging
        this.DeviceInterface.Logger.Enabled = true;
        // The view models overwrite this value through MeasurementLoggerIntervalMs, which divides
        // milliseconds by 1000, so the dashboard reset leaves it at 0.1.
        this.DeviceInterface.Logger.Interval = 1.0; // => one log entry per second
        this.DeviceInterface.Logger.MaxSize = 1024;
      }
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="path"></param>
    [Obsolete("This is not supported yet.")]
    public virtual void LoadConfig(string path)
    {
    }

    /// <summary>
    /// Writes the chip configuration.
    /// </summary>
    public virtual void WriteConfig()
    {
      if (this.IsInitialized && this.DeviceInterface != null)
      {
        this.DeviceInterface.WriteConfig();
      }
    }

    public virtual void StartMeasurement(MeasurementOptions options)
    {
      // Ignored unless the device is initialized and idle. The options come from the view model's
      // UI properties.
      if (this.IsInitialized && this.DeviceInterface != null && !this.IsMeasuring)
      {
        // Every mode other than Manual counts as timer mode; only Manual uses the software timer
        // below to poll the device.
        bool isTimerMode = options.TimerMode != MeasurementTimerMode.Manual;

        try
        {
          // The settings are changed first so that the WriteConfig call below includes them.
          this.DeviceInterface.Settings.PressureDataPath = options.EnableMovingAverage ? 
                                                           Ens220.PressureDataPath.MovingAverage : 
                                                           Ens220.PressureDataPath.PressureProcess;

          this.DeviceInterface.Settings.MovingAverageSamples = options.MovingAverageSamples;

          // Write the temporary configurations
          this.WriteConfig();

          // Initalize measurement mode - Config and start measurement
          int timerInterval = this.DeviceInterface.StartMeasurement(isTimerMode, options.TargetIntervalMs, true);

          // In Manual mode the returned interval paces the dispatcher timer. A return of 250 makes
          // MeasurementUpdate run every 250 ms, while zero or a negative value leaves the timer
          // stopped.
          if (!isTimerMode)
          {
            // Use Shepherd's target interval time
            if (timerInterval > 0)
            {
              this.MeasurementUpdateInterval = TimeSpan.FromMilliseconds(timerInterval);
              this.timerMeasurement.Interval = this.MeasurementUpdateInterval;
              this.timerMeasurement.Start();
            }
          }
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
        }

        // Read back from the device rather than assumed, so a start that threw leaves IsMeasuring
        // false whenever the device reports that it is not running.
        this.IsMeasuring = this.DeviceInterface.MeasurementIsRunning;
      }
    }

    public virtual void StopMeasurement()
    {
      if (this.IsInitialized && this.DeviceInterface != null && this.IsMeasuring)
      {
        try
        {
          // The timer is stopped before the device, so no further manual poll tick reaches the
          // device once its measurement has stopped.
          this.timerMeasurement.Stop();
          this.DeviceInterface.StopMeasurement();
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
        }

        this.IsMeasuring = this.DeviceInterface.MeasurementIsRunning;
      }
    }

    public virtual void CalibrateHeightDifference()
    {
      // Height calibration needs both a device and its co-device, and is refused while a
      // measurement is running.
      if (this.IsInitialized && this.DeviceInterface != null &&
          this.DeviceInterface.CoDevice != null && !this.IsMeasuring)
      {
        this.DeviceInterface.CalibrateHeight();
      }
    }
  }
}
