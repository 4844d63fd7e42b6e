/*
 * Holds one bindable flag telling whether a device is initialized. DeviceService calls Reset when
 * it sets up or drops a device, and sets the flag after a successful setup.
 */
using TelviTia.min.Data;

namespace TelneVia.Apc1Dashboard.Models
{
    public class BridgeInfo : BindableBase
    {
        #region Properties

        private bool isInitialized;
        public bool IsInitialized
        {
            get { return isInitialized; }
            set { SetProperty(ref isInitialized, value); }
        }

        #endregion Properties

        public BridgeInfo()
            : base()
        {
            Reset();
        }

        public void Reset()
        {
            IsInitialized = false;
        }
    }
}   // namespace TelneVia.Apc1Dashboard.Models
