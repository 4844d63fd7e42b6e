/*
 * Contract for a cache of double-valued series buffers built from an Apc1 device interface.
 * Callers can clear the buffers, start, pause or stop capture on all of them, and subscribe to an
 * event about buffer changes.
 */
using TelviTia.min.Data;
using TelneVia.Devices.Apc1;
using System;
using System.Collections.Generic;

namespace TelneVia.Apc1Dashboard.Services.Interfaces
{
    public interface IDataCacheService
    {
        event EventHandler DataBuffersChanged;

        uint BufferSize { get; }
        IList<SeriesBuffer<double>> GetDataCacheBuffers();
        void InitializeDataBuffers(Apc1 deviceInterface);
        void ClearDataBuffers();
        void PauseCapturingAll();
        void StartCapturingAll();
        void StopCapturingAll();
    }
}
