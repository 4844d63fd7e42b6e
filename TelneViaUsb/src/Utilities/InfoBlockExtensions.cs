/*
 * Gives InfoBlock a ToJson extension that returns Json.serialize applied to the block.
 */
using TelviTia.min.Data;
using TelneVia.Usb.Hid;

namespace TelneVia.Usb.Utilities
{
    public static class InfoBlockExtensions
    {
        public static string ToJson(this InfoBlock block)
        {
            return Json.serialize(block);
        }
    }
}
