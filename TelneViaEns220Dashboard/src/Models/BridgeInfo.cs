/*
 * A bindable model of a bridge's state: whether it is initialized and which chip type it reports.
 * The constructor calls Reset, so new and reset instances start the same way: not initialized,
 * with chip type None.
 */
using TelneVia.Devices;
using TelviTia.min.Data;

namespace TelneVia.Ens220Dashboard.Models
{
    /// <summary>
    /// A class to transport information about the current state of a bridge object.
    /// </summary>
    public class BridgeInfo : BindableBase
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

        public void Reset()
        {
            // The assignments go through the property setters, so a Reset on an existing instance
            // goes through SetProperty like any other change.
            this.IsInitialized = false;
            this.ChipType = ChipTypeIdentifier.None;
        }
    }
}
