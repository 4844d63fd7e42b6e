/*
 * Keeps track of one selected ENS160 and drives its measurements for the rest of the app.
 * Initialize hooks the shared DeviceManager's device list. SelectDeviceInterface swaps devices by
 * tearing down the old one with InvalidateDeviceInterface and then running
 * InitializeDeviceInterface, which rebuilds the data cache buffers and subscribes to NewData. Each
 * NewData pushes a sample into every buffer and raises MeasurementDataUpdated, while DeviceChanged
 * and MeasurementStateChanged fire only when their private setters see a changed value.
 * BridgeInfo.IsInitialized gates the start, stop, reset, load and write calls, and it becomes true
 * only at the end of setup.
 */
namespace TelneVia.Ens160Dashboard.Services
{
  using System;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Windows.Threading;
  using TelviTia.Shepherd.Logging;
  using TelneVia.Common.Services.Interfaces;
  using TelneVia.Usb;
  using TelneVia.Usb.Hid;
  using TelneVia.Ens160Dashboard.Models;
  using TelneVia.Ens160Dashboard.Services.Interfaces;

  public class DeviceService : IDeviceService
  {
    private ENS160 deviceInterface;
    private bool isMeasuring;

    public event EventHandler DeviceChanged;
    public event EventHandler MeasurementStateChanged;
    public event EventHandler MeasurementDataUpdated;

    protected ENS160 DeviceInterface
    {
      get { return deviceInterface; }
      private set
      {
        if (!Equals(deviceInterface, value))
        {
          deviceInterface = value;
          DeviceChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    protected bool IsMeasuring
    {
      get { return isMeasuring; }
      private set
      {
        if (!Equals(isMeasuring, value))
        {
          isMeasuring = value;
          MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    protected BridgeInfo BridgeInfo { get; private set; }

    protected bool IsInitialized { get { return this.BridgeInfo.IsInitialized; } }

    private INotificationService NotificationService { get; }

    private IDialogService DialogService { get; }

    private IDataCacheService DataCacheService { get; }

    /// <summary>
    /// Render priority means the timer ticks on the UI dispatcher. Each tick asks the device for a
    /// measurement update and does nothing while no device is selected.
    /// </summary>
    private DispatcherTimer timerMeasurement = new DispatcherTimer(DispatcherPriority.Render);
    private TimeSpan MeasurementUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(1000);

    public DeviceService(INotificationService notificationService, IDialogService dialogService, IDataCacheService dataCacheService)
    {
      this.NotificationService = notificationService;
      this.DialogService = dialogService;
      this.DataCacheService = dataCacheService;

      this.BridgeInfo = new BridgeInfo();
      this.BridgeInfo.Reset();

      this.timerMeasurement.Interval = this.MeasurementUpdateInterval;
      this.timerMeasurement.Tick += (s, e) =>
      {
        this.DeviceInterface?.MeasurementUpdate();
      };
    }

    public virtual void Initialize()
    {
      DeviceManager.SharedInstance.AutoRemoveZombies = true;
      DeviceManager.SharedInstance.Devices.CollectionChanged += this.Devices_CollectionChanged;

      // Selects the first known device, or invalidates everything when the list is empty.
      this.SelectDeviceInterface(DeviceManager.SharedInstance.Devices.FirstOrDefault());
    }

    protected virtual bool InitializeDeviceInterface(ENS160 device)
    {
      this.BridgeInfo.Reset();

      try
      {
        DeviceInterface = device;
        // Init runs only when the device reports no firmware version yet, so an already
        // initialised device is not initialised again.
        if (String.IsNullOrEmpty(this.DeviceInterface.FirmwareVersion))
        {
          this.DeviceInterface.Init(true, false);
        }

        // The cache must be cleared first because InitializeDataBuffers adds buffers only to an
        // empty list. Without this step the buffers would stay bound to the previous device.
        this.DataCacheService.ClearDataBuffers();
        this.DataCacheService.InitializeDataBuffers(this.DeviceInterface);
        this.DataCacheService.StartCapturingAll();

        // The device has integrated sensor, restore defaults.
        this.RestoreDeviceDefaults();

        this.DeviceInterface.NewData += this.DeviceInterface_NewData;

        // These are set last, so IsInitialized becomes true only after every step above has
        // succeeded.
        this.BridgeInfo.ChipType = ChipType.ENS160;
        this.BridgeInfo.IsInitialized = true;
      }
      catch (Exception ex)
      {
        Log.Exception(ex);
        // On any failure the partly set-up device is dropped, IsInitialized stays false and the
        // method returns false.
        this.InvalidateDeviceInterface();
      }

      return this.BridgeInfo.IsInitialized;
    }

    protected virtual void InvalidateDeviceInterface()
    {
      this.DataCacheService.StopCapturingAll();
      // StopMeasurement runs before BridgeInfo.Reset because it does nothing unless IsInitialized
      // is still true.
      this.StopMeasurement();
      this.timerMeasurement.Stop();
      this.IsMeasuring = false;
      if (this.DeviceInterface != null)
      {
        // This balances the subscription in InitializeDeviceInterface, so a device that is
        // selected again later does not get a second handler.
        this.DeviceInterface.NewData -= this.DeviceInterface_NewData;
        this.DeviceInterface = null;
      }

      this.BridgeInfo.Reset();
    }

    public virtual void SelectDeviceInterface(ENS160 device)
    {
      if (device == null)
      {
        this.InvalidateDeviceInterface();
        return;
      }

      // Devices are matched by serial number, so selecting the current device again keeps its
      // buffers and subscription instead of reinitialising it.
      if (this.DeviceInterface == null || !this.DeviceInterface.Serial.Equals(device.Serial))
      {
        this.InvalidateDeviceInterface();
        this.InitializeDeviceInterface(device);
      }
    }

    void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          // Only the first non-null added device is taken, and only when none is selected. Other
          // actions, such as Reset or Replace, are ignored.
          foreach (ENS160 device in e.NewItems)
          {
            if (device != null && this.DeviceInterface == null)
            {
              this.SelectDeviceInterface(device);
              break;
            }
          }
          break;

        case NotifyCollectionChangedAction.Remove:
          foreach (ENS160 device in e.OldItems)
          {
            // If the removed device is the selected one, the first remaining device is selected;
            // when none remains, everything is invalidated.
            if (device != null && this.DeviceInterface != null && this.DeviceInterface.Serial.Equals(device.Serial))
            {
              this.SelectDeviceInterface(DeviceManager.SharedInstance.Devices.FirstOrDefault());
              break;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Every buffer is updated before MeasurementDataUpdated fires, so listeners see the new
    /// sample.
    /// </summary>
    void DeviceInterface_NewData()
    {

      // Update the sample buffers.
      foreach (var d in this.DataCacheService.GetDataCacheBuffers())
      {
        d.Update();
      }

      MeasurementDataUpdated?.Invoke(this, EventArgs.Empty);
    }

    public ENS160 GetDeviceInterface()
    {
      return DeviceInterface;
    }

    public BridgeInfo GetBridgeInfo()
    {
      return this.BridgeInfo;
    }

    public bool GetIsMeasuring()
    {
      return IsMeasuring;
    }

    public virtual void RestoreDeviceDefaults()
    {
      if (this.DeviceInterface != null)
      {
        if (this.DeviceInterface.Logger != null)
        {
          // The logger uses the invariant culture with a dot as decimal separator, whatever the
          // user's locale.
          this.DeviceInterface.Logger.Locale = System.Globalization.CultureInfo.InvariantCulture;
          this.DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;
          this.DeviceInterface.Logger.Enabled = true;
          this.DeviceInterface.Logger.Interval = 1;
          this.DeviceInterface.Logger.MaxSize = 1024;
        }

        // Enable ENS210 for reference measurements if available.
        this.DeviceInterface.RHTCompensation_STANDARD = this.DeviceInterface.HasENS210;
      }
    }

    [Obsolete("This is not supported yet.")]
    public virtual void LoadConfig(string path)
    {
      if (this.IsInitialized && this.DeviceInterface != null && !this.IsMeasuring)
      {
        this.DeviceInterface.LoadConfig(path);
      }
    }

    public virtual void WriteConfig()
    {
      if (this.IsInitialized && this.DeviceInterface != null)
      {
        this.DeviceInterface.WriteConfig();
      }
    }

    public virtual void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual)
    {
      if (this.IsInitialized && this.DeviceInterface != null && !this.IsMeasuring)
      {
        bool manualMode = timerMode != MeasurementTimerMode.Manual;

        try
        {
          // The local timer starts only when the flag passed here was false and the device returns
          // a positive interval. It then ticks every that many milliseconds.
          int timerInterval = this.DeviceInterface.StartMeasurement(manualMode);
          if (!manualMode && timerInterval > 0)
          {
            this.MeasurementUpdateInterval = TimeSpan.FromMilliseconds(timerInterval);
            this.timerMeasurement.Interval = this.MeasurementUpdateInterval;
            this.timerMeasurement.Start();
          }
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
        }

        // IsMeasuring is read back from the device rather than assumed, so after a start that
        // threw it holds whatever the device reports.
        this.IsMeasuring = this.DeviceInterface.MeasurementIsRunning;
      }
    }

    public virtual void StopMeasurement()
    {
      if (this.IsInitialized && this.DeviceInterface != null && this.IsMeasuring)
      {
        try
        {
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

    public virtual bool ResetBaselines()
    {
      // Reset of baselines will be ignored if measurement is running
      if (this.IsInitialized && this.DeviceInterface != null && !this.IsMeasuring)
      {
        try
        {
          return this.DeviceInterface.ResetBaseline();
        }
        catch (Exception ex)
        {
          Log.Exception(ex);
        }
      }

      // False covers two cases: a refused call, because the device is not ready or a measurement
      // is running, and a reset that threw.
      return false;
    }
  }
}
