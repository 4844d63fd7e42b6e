/*
 * Owns the nine series buffers that record readings from the selected ENS160, and starts, pauses
 * or stops them together. The list is static, so every instance of the service shares the same
 * buffers. DataBuffersChanged tells listeners when the list has been rebuilt or emptied.
 */
using TelviTia.min.Data;
using TelneVia.Ens160Dashboard.Localization;
using TelneVia.Ens160Dashboard.Services.Interfaces;
using TelneVia.Usb.Hid;
using System;
using System.Collections.Generic;

namespace TelneVia.Ens160Dashboard.Services
{
	public class DataCacheService : IDataCacheService
	{
		private static readonly List<SeriesBuffer<double>> dataBuffers = new List<SeriesBuffer<double>>();
		/// <summary>
		/// For example, 1234.56 renders as "1,234.6" with this format and as "1,235" with the
		/// integer format below, in a culture that groups with commas.
		/// </summary>
		private const string singleDecimalFormat = "#,##0.0";
		private const string integerFormat = "#,##0";

		public event EventHandler DataBuffersChanged;

		public void InitializeDataBuffers(ENS160 deviceInterface)
		{
			// Buffers are created only when the list is empty. A second call without
			// ClearDataBuffers does nothing and raises no event, even for a different device.
			if ((deviceInterface != null) && (dataBuffers.Count == 0))
			{
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTemperatureComp, deviceInterface,
					"TemperatureCelsius", BufferSize, false, false, format: singleDecimalFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRelativeHumidityComp, deviceInterface,
					"RelativeHumidity", BufferSize, false, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeEco2, deviceInterface,
					"ECO2", BufferSize, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeTvoc, deviceInterface,
					"TVOC", BufferSize, false));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeAqi, deviceInterface,
					"AqiValue", BufferSize, false));

				// Only the RS buffers pass a factor, 0.001, together with the integer format.
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs1, deviceInterface,
					"RS1", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs2, deviceInterface,
					"RS2", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs3, deviceInterface,
					"RS3", BufferSize, factor: 0.001, format: integerFormat));
				dataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeRs4, deviceInterface,
					"RS4", BufferSize, factor: 0.001, format: integerFormat));
				DataBuffersChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public IList<SeriesBuffer<double>> GetDataCacheBuffers()
		{
			return dataBuffers;
		}

		public void ClearDataBuffers()
		{
			// Capture is stopped before the buffers are dropped, so no buffer keeps running after
			// it leaves the list.
			StopCapturingAll();
			dataBuffers.Clear();
			// The event fires even when the list was already empty.
			DataBuffersChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 60 * 60 * 24 * 7 = 604,800, the number of seconds in a week.
		/// </summary>
		public uint BufferSize { get; } = 60 * 60 * 24 * 7;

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
	}
}
