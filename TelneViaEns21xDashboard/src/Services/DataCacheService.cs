using TelviTia.min.Data;
using TelneVia.Devices.Ens21x;
using TelneVia.Ens21xDashboard.Localization;
using TelneVia.Ens21xDashboard.Services.Interfaces;
using System;
using System.Collections.Generic;
using SeriesBuffer = TelviTia.min.Data.SeriesBuffer<double>;
using SeriesBufferCollection = System.Collections.Generic.List<TelviTia.min.Data.SeriesBuffer<double>>;

namespace TelneVia.Ens21xDashboard.Services
{
    public class DataCacheService : IDataCacheService
    {

        #region "Public Properties"

        /// <summary>
        /// The data cache storage length.
        /// </summary>
        public uint BufferSize { get; } = 604800; // 1 week at 1Hz

        #endregion "Public Properties"


        #region "Members"

        /// <summary>
        /// Format string with one decimal digit.
        /// </summary>
        private const string singleDecimalFormat = "#,##0.0";

        #endregion "Members"


        #region "Events"

        /// <summary>
        /// Occurs anytime the data buffers change.
        /// </summary>
        public event EventHandler DataBuffersChanged;

        #endregion "Events"


        #region "Event Handling"

        // Storage for buffers to be accessed from a different thread
        // Note: Shared among DataCacheService instances; Singleton pattern does not play well with data binding that is based on a factory pattern
        private static readonly SeriesBufferCollection dataBuffers = new SeriesBufferCollection();

        /// <summary>
        /// Initialize buffers
        /// </summary>
        public void InitializeDataBuffers(Ens21x deviceInterface)
        {
            if (deviceInterface != null)
            {
                // Initialize data buffers if they have not been initialized before
                if (dataBuffers.Count == 0)
                {
                    // Assign objects to data model properties
                    SeriesBuffer bufferAH = new SeriesBuffer(Strings.GraphsTypeAbsoluteHumidity, deviceInterface, nameof(Ens21x.AbsoluteHumidity), BufferSize);
                    SeriesBuffer bufferRH = new SeriesBuffer(Strings.GraphsTypeRelativeHumidity, deviceInterface, nameof(Ens21x.RelativeHumidity), BufferSize);
                    SeriesBuffer bufferDP = new SeriesBuffer(Strings.GraphsTypeDewPoint, deviceInterface, nameof(Ens21x.DewPoint), BufferSize);
                    SeriesBuffer bufferTC = new SeriesBuffer(Strings.GraphsTypeTemperatureCelsius, deviceInterface, nameof(Ens21x.TemperatureCelsius), BufferSize, false, false, singleDecimalFormat);
                    SeriesBuffer bufferTF = new SeriesBuffer(Strings.GraphsTypeTemperatureFahrenheit, deviceInterface, nameof(Ens21x.TemperatureFahrenheit), BufferSize, false, false, singleDecimalFormat);
                    SeriesBuffer bufferTK = new SeriesBuffer(Strings.GraphsTypeTemperatureKelvin, deviceInterface, nameof(Ens21x.TemperatureKelvin), BufferSize, false, false, singleDecimalFormat);

                    // Add SeriesBuffer objects to the data cache
                    dataBuffers.Add(bufferAH);
                    dataBuffers.Add(bufferRH);
                    dataBuffers.Add(bufferDP);
                    dataBuffers.Add(bufferTC);
                    dataBuffers.Add(bufferTF);
                    dataBuffers.Add(bufferTK);

                    DataBuffersChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IList<SeriesBuffer> GetDataCacheBuffers()
        {
            return dataBuffers;
        }

        public void ClearDataBuffers()
        {
            StopCapturingAll();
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

        #endregion "Event Handling"

    }
}
