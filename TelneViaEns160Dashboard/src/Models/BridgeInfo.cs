using TelviTia.min.Data;

using TelneVia.Usb.Hid;

namespace TelneVia.Ens160Dashboard.Models
{
	/// <summary>
	/// Class that stores information that is read from the bridge firmware.
	/// </summary>
	public class BridgeInfo : BindableBase
	{
		private bool isInitialized;
		private ChipType chipType;

		/// <summary>
		/// Gets or sets wether the driver verified the identity of the bridging microcontroller.
		/// </summary>
		public bool IsInitialized
		{
			get => isInitialized;
			set => SetProperty(ref isInitialized, value);
		}

		/// <summary>
		/// Gets or sets the chip type that was read from the bridge firmware.
		/// </summary>
		public ChipType ChipType
		{
			get => chipType;
			set => SetProperty(ref chipType, value);
		}

		/// <summary>
		/// Initializes a new <c>BridgeInfo</c> instance and sets default values.
		/// </summary>
		public BridgeInfo()
		{
			this.Reset();
		}

		/// <summary>
		/// Resets all the properties of this instance to default values.
		/// </summary>
		public void Reset()
		{
			this.IsInitialized = false;
			this.ChipType = ChipType.Unknown;
		}
	}
}
