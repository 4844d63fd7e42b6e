/*
 * Keeps one capture buffer per device reading in a static list and raises DataBuffersChanged when
 * that list is filled or emptied. DeviceService calls it in a fixed order: ClearDataBuffers,
 * InitializeDataBuffers with the new device, then StartCapturingAll. After that, on each NewData
 * event from the device, DeviceService calls Update on every buffer that GetDataCacheBuffers
 * returns. The start, pause and stop calls are passed on to each buffer in turn.
 */
using TelviTia.min.Data;
using TelneVia.Apc1Dashboard.Localization;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Devices.Apc1;
using System;
using System.Collections.Generic;

namespace TelneVia.Apc1Dashboard.Services
{
	public class DataCacheService : IDataCacheService
	{
		/// <summary>
		/// The list is static, so every instance of the service shares the same buffers, in
		/// addition to the service being registered as a singleton.
		/// </summary>
		private static readonly List<SeriesBuffer<double>> dataBuffers = new List<SeriesBuffer<double>>();
		/// <summary>
		/// With the app's fixed '.' decimal and ',' group separators, 1234.56 shows as "1,234.6" in
		/// this format and as "1,235" in the integer format.
		/// </summary>
		private const string singleDecimalFormat = "#,##0.0";
		private const string integerFormat = "#,##0";

		public event EventHandler DataBuffersChanged;

		public void InitializeDataBuffers(Apc1 deviceInterface)
		{
			// A null device or a list that is already filled makes this call do nothing and raise
			// no event. A new device therefore needs ClearDataBuffers first.
			if ((deviceInterface != null) && (dataBuffers.Count == 0))
			{
				// Each buffer pairs a localized label with the name of a device reading.
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm1, deviceInterface, "PM_1_0",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm2, deviceInterface, "PM_2_5",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm10, deviceInterface, "PM_10",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm1Air, deviceInterface, "PMInAir_1_0",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm2Air, deviceInterface, "PMInAir_2_5",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypePm10Air, deviceInterface, "PMInAir_10",
					BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles03, deviceInterface,
					"NoParticles_0_3", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles05, deviceInterface,
					"NoParticles_0_5", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles1, deviceInterface,
					"NoParticles_1_0", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles2, deviceInterface,
					"NoParticles_2_5", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles5, deviceInterface,
					"NoParticles_5_0", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeNumParticles10, deviceInterface,
					"NoParticles_10", BufferSize));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureRaw, deviceInterface,
					"T_raw", BufferSize, false, false, format: singleDecimalFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRelativeHumidityRaw, deviceInterface,
					"RH_raw", BufferSize, false, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureComp, deviceInterface,
					"T_comp", BufferSize, false, false, format: singleDecimalFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRelativeHumidityComp, deviceInterface,
					"RH_comp", BufferSize,
					false, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeAbsoluteHumidity, deviceInterface,
					"AbsoluteHumidity", BufferSize, false, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeDewPoint, deviceInterface,
					"DewPoint", BufferSize, false, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeEco2, deviceInterface,
					"ECO2", BufferSize, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTvoc, deviceInterface,
					"TVOC", BufferSize, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeAqi, deviceInterface,
					"AqiValue", BufferSize, false));

				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs1, deviceInterface,
					"RS1", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs2, deviceInterface,
					"RS2", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs3, deviceInterface,
					"RS3", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs4, deviceInterface,
					"RS4", BufferSize, factor: 0.001, format: integerFormat));
				// The event is raised once, after all 25 buffers have been added.
				DataBuffersChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the live static list, not a copy, so callers see later clears and additions.
		/// </summary>
		public IList<SeriesBuffer<double>> GetDataCacheBuffers()
		{
			return dataBuffers;
		}

		/// <summary>
		/// Buffers are stopped before the list is cleared, and the event fires even if the list was
		/// already empty.
		/// </summary>
		public void ClearDataBuffers()
		{
			StopCapturingAll();
			dataBuffers.Clear();
			DataBuffersChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 60*60*24*7 gives 604,800, the number of seconds in a week, so at one sample per second
		/// this spans seven days.
		/// </summary>
		public uint BufferSize { get; } = 60 * 60 * 24 * 7;

		public void StartCapturingAll()
		{
			// ForEach does nothing on an empty list, so these calls have no effect before
			// initialization.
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
	}
}
