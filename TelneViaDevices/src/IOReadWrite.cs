namespace TelneVia.Devices
{
    /// <summary>
    /// The link to a sensor: reads and writes at an address (a register, or 0 for a serial stream).
    /// </summary>
    public interface IOReadWrite
    {
        string ReadSerialNumber();
        void Write(int address, byte[] data);
        byte[] Read(int address, int length);
        void Clear();
    }
}
