using System;

using TelneVia.Ens160Dashboard.Models;
using TelneVia.Usb.Hid;

namespace TelneVia.Ens160Dashboard.Services.Interfaces
{
	/// <summary>
	/// Defines an application service interface that can be used to control the ENS160 bridge.
	/// </summary>
	public interface IDeviceService
	{
		#region Events

		/// <summary>
		/// Defines an event that is triggered when the <c>DeviceInterface</c> was disposed or an interface to a different bridge has been set.
		/// </summary>
		event EventHandler DeviceChanged;

		/// <summary>
		/// Defines an event that is triggered when the <c>DeviceInterface</c> has started or stopped its <c>Measurement</c>.
		/// </summary>
		event EventHandler MeasurementStateChanged;

		/// <summary>
		/// Defines an event that is triggered when the <c>DeviceInterface</c> has read data from the bridge or when new data has been calculated.
		/// </summary>
		event EventHandler MeasurementDataUpdated;

		#endregion

		#region Functions

		/// <summary>
		/// Gets a formatted <c>BridgeInfo</c> object that contains information about the ENS160 bridge, 
		/// or <c>null</c> if this <c>IDeviceService</c> has no <c>DeviceInterface</c> assigned.
		/// </summary>
		BridgeInfo GetBridgeInfo();

		/// <summary>
		/// Gets the <c>ENS160</c> device interface.
		/// </summary>
		ENS160 GetDeviceInterface();

		/// <summary>
		/// Gets if the <c>DeviceInterface</c> is currently <c>Measuring</c> data.
		/// </summary>
		bool GetIsMeasuring();

		/// <summary>
		/// Tries to initialize the first available <c>DeviceInterface</c> that is attached to this <c>IDeviceService</c> instance.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Assigns the given device interface to this <c>IDeviceService</c>.
		/// </summary>
		void SelectDeviceInterface(ENS160 device);

		/// <summary>
		/// Resets all parameters to their respective defaults.
		/// </summary>
		void RestoreDeviceDefaults();

		[Obsolete("This is not supported yet.")]
		void LoadConfig(string path);

		/// <summary>
		/// Starts the measurement with set parameters.
		/// </summary>
		void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual);

		/// <summary>
		/// Stops the current measurement.
		/// </summary>
		void StopMeasurement();

		/// <summary>
		/// Writes the current configuration to an ini file.
		/// </summary>
		void WriteConfig();


		bool ResetBaselines();

		#endregion
	}
}
