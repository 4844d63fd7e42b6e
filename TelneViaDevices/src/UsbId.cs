/*
 * An immutable pair of 16-bit USB vendor and product IDs, set once in the constructor.
 */
namespace TelneVia.Devices
{
    public class UsbId
    {
        public ushort Vid { get; }
        public ushort Pid { get; }

        public UsbId(ushort vid, ushort pid)
        {
            Vid = vid;
            Pid = pid;
        }
    }
}
