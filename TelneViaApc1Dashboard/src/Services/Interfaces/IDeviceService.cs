/*
 * Contract for choosing and querying an Apc1 device and running measurements. Callers select a
 * device interface, start a measurement with a timer mode, stop it, reset baselines and get a
 * success flag, and subscribe to device, measurement-state and data events.
 */
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Devices.Apc1;
using System;

namespace TelneVia.Apc1Dashboard.Services.Interfaces
{
    public interface IDeviceService
    {
        event EventHandler DeviceChanged;
        event EventHandler MeasurementStateChanged;
        event EventHandler MeasurementDataUpdated;

        BridgeInfo GetBridgeInfo();
        Apc1 GetDeviceInterface();
        bool GetIsMeasuring();
        void Initialize();
        void SelectDeviceInterface(Apc1 device);
        void RestoreDeviceDefaults();
        void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual);
        void StopMeasurement();
        bool ResetBaselines();
    }
}
