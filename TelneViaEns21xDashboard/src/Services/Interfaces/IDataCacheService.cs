/*
 * Declares a service that builds SeriesBuffer<double> caches for an Ens21x device, returns them as
 * a list, and clears them. It also pauses, starts or stops capture on all buffers together, and
 * raises DataBuffersChanged.
 */
using System;
using System.Collections.Generic;

using TelviTia.min.Data;

using TelneVia.Devices.Ens21x;


namespace TelneVia.Ens21xDashboard.Services.Interfaces
{
    /// <summary>
    /// Manages the <see cref="SeriesBuffer{T}"/> that caches the measurment data.
    /// </summary>
    public interface IDataCacheService
    {
        event EventHandler DataBuffersChanged;

        uint BufferSize { get; }

        IList<SeriesBuffer<double>> GetDataCacheBuffers();
        void InitializeDataBuffers(Ens21x deviceInterface);
        void ClearDataBuffers();

        void PauseCapturingAll();
        void StartCapturingAll();
        void StopCapturingAll();
    }
}
