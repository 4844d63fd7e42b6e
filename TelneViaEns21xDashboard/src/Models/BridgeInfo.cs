/*
 * Bindable state of the connected bridge: whether it is initialized and which chip type it
 * reports.
 */
using TelviTia.min.Data;

using TelneVia.Devices;


namespace TelneVia.Ens21xDashboard.Models
{
    public class BridgeInfo
        : BindableBase
    {
        private bool isInitialized;
        private ChipTypeIdentifier chipType;

        public bool IsInitialized
        {
            get { return isInitialized; }
            set { SetProperty(ref isInitialized, value); }
        }

        public ChipTypeIdentifier ChipType
        {
            get { return chipType; }
            set { SetProperty(ref chipType, value); }
        }

        public BridgeInfo()
        {
            Reset();
        }

        /// <summary>
        /// Returns both properties to their defaults through the setters, so bound views get change
        /// notifications.
        /// </summary>
        public void Reset()
        {
            IsInitialized = false;
            ChipType = ChipTypeIdentifier.Undefined;
        }
    }
}
