/*
 * Keeps one static list of chart series buffers that every instance shares, fills it with seven
 * buffers bound to properties of a device, and starts, pauses or stops capture on all of them
 * together. DeviceService clears and refills the list when it initializes a device, and updates
 * every buffer on each device NewData event. Any change to the list, and any co-device attach or
 * detach, is announced through DataBuffersChanged so the main view model can rebuild its list of
 * buffer names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviTia.min.Data;
using TelneVia.Devices.Ens220;
using TelneVia.Ens220Dashboard.Localization;
using TelneVia.Ens220Dashboard.Services.Interfaces;

namespace TelneVia.Ens220Dashboard.Services
{
  public class DataCacheService : IDataCacheService
  {
    /// <summary>
    /// Data buffers to read chart content from
    /// </summary>
    private static readonly List<SeriesBuffer<double>> dataBuffers = new List<SeriesBuffer<double>>();

    // Data buffer length - set to maximum cache size, assuring long term measuring to run
    public uint BufferSize { get; } = 604800;

    private const string singleDecimalFormat = "#,##0.0";

    /// <summary>
    /// Raised when DataBuffers have changed (i.e. collection cleared, new buffers added).
    /// </summary>
    public event EventHandler DataBuffersChanged;

    /// <summary>
    /// Does nothing for a null device. It adds buffers only when the list is empty, so a second
    /// call without ClearDataBuffers keeps the buffers bound to the earlier device and raises no
    /// event. The order of the buffers matters: MainWindowViewModel shows only the first three
    /// names when no co-device is attached, and all seven otherwise.
    /// </summary>
    public void InitializeDataBuffers(Ens220 deviceInterface)
    {
      if (deviceInterface == null)
      {
        return;
      }
      if (dataBuffers.Count == 0)
      {
        // Each buffer gets the shared BufferSize as its capacity. The temperature series use the
        // one-decimal format, while the pressure series pass true as the sixth argument and no
        // format.
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureCelsius,
                                                 deviceInterface, nameof(Ens220.TemperatureCelsius),
                                                 BufferSize, false, false,
                                                 format: singleDecimalFormat));
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureFahrenheit,
                                                 deviceInterface, nameof(Ens220.TemperatureFahrenheit),
                                                 BufferSize, false, false,
                                                 format: singleDecimalFormat));
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePressureHectoPascal,
                                                 deviceInterface, nameof(Ens220.PressureHectoPascal),
                                                 BufferSize, false, true));

        // These three read the properties ending in 2, which appear in the visible name list only
        // while a co-device is attached.
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureCelsiusCo,
                                                 deviceInterface, nameof(Ens220.TemperatureCelsius2),
                                                 BufferSize, false, false,
                                                 format: singleDecimalFormat));
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureFahrenheitCo,
                                                 deviceInterface, nameof(Ens220.TemperatureFahrenheit2),
                                                 BufferSize, false, false,
                                                 format: singleDecimalFormat));
        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePressureHectoPascalCo,
                                                 deviceInterface, nameof(Ens220.PressureHectoPascal2),
                                                 BufferSize, false, true));

        dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHeightDifference,
                                                 deviceInterface, nameof(Ens220.HeightDifference),
                                                 BufferSize, false, false));

        DataBuffersChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Returns the data buffers.
    /// </summary>
    /// <returns></returns>
    public IList<SeriesBuffer<double>> GetDataCacheBuffers()
    {
      return dataBuffers;
    }

    public void ClearDataBuffers()
    {
      // Stops every buffer before the list is emptied, then raises the event so listeners drop the
      // names of buffers that no longer exist.
      this.StopCapturingAll();
      dataBuffers.Clear();
      DataBuffersChanged?.Invoke(this, EventArgs.Empty);
    }

    public void StartCapturingAll()
    {
      dataBuffers.ForEach(b => b.Start());
    }

    public void PauseCapturingAll()
    {
      dataBuffers.ForEach(b => b.Pause());
    }

    public void StopCapturingAll()
    {
      dataBuffers.ForEach(b => b.Stop());
    }

    public void UpdateCoDeviceState(bool coDeviceExists)
    {
      // The listener checks the device's CoDevice itself to choose between three and seven visible
      // names, so raising the event is all this step needs to do.
      DataBuffersChanged?.Invoke(this, EventArgs.Empty);
    }
  }
}
