/*
 * Contract around an Ens220 device interface: it can be selected, read back, configured and
 * calibrated, measurement runs start with MeasurementOptions and stop without arguments, and four
 * events announce device, post-initialization, measurement-state and data changes.
 */
using System;
using TelneVia.Devices.Ens220;
using TelneVia.Ens220Dashboard.Models;

namespace TelneVia.Ens220Dashboard.Services.Interfaces
{
    public interface IDeviceService
    {
        event EventHandler DeviceChanged;
        event EventHandler DeviceAfterInit;
        event EventHandler MeasurementStateChanged;
        event EventHandler MeasurementDataUpdated;
        BridgeInfo GetBridgeInfo();
        Ens220 GetDeviceInterface();
        bool GetIsMeasuring();
        void Initialize();
        void SelectDeviceInterface(Ens220 device);
        void RestoreDeviceDefaults();
        [Obsolete("This is not supported yet.")]
        void LoadConfig(string path);
        void StartMeasurement(MeasurementOptions options);
        void StopMeasurement();
        void WriteConfig();
        void CalibrateHeightDifference();
    }
}
