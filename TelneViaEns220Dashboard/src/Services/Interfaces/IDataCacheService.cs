/*
 * Contract for buffers of double samples built from an Ens220 device interface; capturing is
 * started, paused or stopped for all buffers together, and subscribers can listen to
 * DataBuffersChanged.
 */
using System;
using System.Collections.Generic;
using TelviTia.min.Data;
using TelneVia.Devices.Ens220;

namespace TelneVia.Ens220Dashboard.Services.Interfaces
{
    public interface IDataCacheService
    {
        event EventHandler DataBuffersChanged;
        uint BufferSize { get; }
        IList<SeriesBuffer<double>> GetDataCacheBuffers();
        void InitializeDataBuffers(Ens220 deviceInterface);
        void ClearDataBuffers();
        void PauseCapturingAll();
        void StartCapturingAll();
        void StopCapturingAll();
        void UpdateCoDeviceState(bool coDeviceExists);
    }
}
