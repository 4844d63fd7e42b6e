namespace TelneVia.Devices
{
    /// <summary>
    /// Big-endian reads of unsigned values from a byte array, as the sensors' frames carry them.
    /// </summary>
    public static class ByteArrayExtensions
    {
        public static ushort ToUInt16(this byte[] data, int index)
        {
            return (ushort)ToUInt(data, index, 2);
        }

        public static uint ToUInt32(this byte[] data, int index)
        {
            return (uint)ToUInt(data, index, 4);
        }

        public static ulong ToUInt64(this byte[] data, int index)
        {
            return ToUInt(data, index, 8);
        }

        private static ulong ToUInt(byte[] data, int index, int length)
        {
            ulong value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[index + i];
            }
            return value;
        }
    }
}
