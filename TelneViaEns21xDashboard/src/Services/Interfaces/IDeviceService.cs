using TelneVia.Ens21xDashboard.Models;
using TelneVia.Devices.Ens21x;


namespace TelneVia.Ens21xDashboard.Services.Interfaces
{
    public interface IDeviceService
    {
        /// <summary>
        /// Occured whenever the currently active device has been changed.
        /// </summary>
        event System.EventHandler DeviceChanged;

        /// <summary>
        /// Occurs whenever the measurement has been started or stopped.
        /// </summary>
        event System.EventHandler MeasurementStateChanged;

        /// <summary>
        /// Occurs whenever new measurement data has been received.
        /// </summary>
        /// <seealso cref="MeasurementStateChanged"/>
        event System.EventHandler MeasurementDataUpdated;


        /// <summary>
        /// Returns infos about the bridge of the selected device.
        /// </summary>
        /// <returns></returns>
        BridgeInfo GetBridgeInfo();


        /// <summary>
        /// Returns the <see cref="Ens21x"/> object if a device is selected.
        /// </summary>
        /// <returns></returns>
        Ens21x GetDeviceInterface();
        bool GetIsMeasuring();


        /// <summary>
        /// Initializes the service.
        /// </summary>
        void Initialize();
        void SelectDeviceInterface(Ens21x device);
        void RestoreDeviceDefaults();


        [System.Obsolete("This is not supported yet.")]
        void LoadConfig(string path);

        /// <summary>
        /// Starts the measurement within the <see cref="Ens21x"/>.
        /// </summary>
        /// <param name="timerMode"></param>
        void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual);

        /// <summary>
        /// Stops the measurement within the <see cref="Ens21x"/>.
        /// </summary>
        void StopMeasurement();


        void WriteConfig();
    }
}
