/*
 * Part of the UsbSerial stand-in: the simulated sensors that are read and written by register
 * address. A register keeps what is written to it; the measured values are computed at each read.
 * Addresses above 0xFF carry the sensor's bus address in their high byte.
 */
using System;

namespace TelneVia.Devices
{
    internal abstract class SimulatedRegisterSensor : SimulatedSensor
    {
        private static int created;

        protected readonly byte[] registers = new byte[0x10000];
        protected readonly int number = ++created;

        public override void Write(int address, byte[] data)
        {
            Array.Copy(data, 0, registers, address, data.Length);
            Written(address, data);
        }

        public override byte[] Read(int address, int length)
        {
            Measure();
            var data = new byte[length];
            Array.Copy(registers, address, data, 0, length);
            return data;
        }

        protected virtual void Written(int address, byte[] data)
        {
        }

        protected abstract void Measure();

        protected void Put(int address, ulong value, int length)
        {
            for (int i = 0; i < length; i++, value >>= 8) registers[address + i] = (byte)value;
        }
    }

    /// <summary>
    /// An ENS21x: part id 0x0210, a unique id, and temperature (1/64 K) and humidity (1/512 %RH)
    /// that are valid while both measurements run.
    /// </summary>
    internal class SimulatedEns21x : SimulatedRegisterSensor
    {
        public SimulatedEns21x() : this(0) { }

        /// <summary>
        /// The ENS21x at a bus address, such as the one on the ENS160's bridge.
        /// </summary>
        public SimulatedEns21x(int busAddress)
        {
            Bus = busAddress << 8;
            Put(Bus + 0x00, 0x0210, 2);
            Put(Bus + 0x04, 0x21000000UL + (ulong)number, 8);
        }

        public int Bus { get; }

        protected override void Measure()
        {
            bool running = (registers[Bus + 0x21] & 0x03) == 0x03;
            Put(Bus + 0x30, (ulong)((Drift(22.5, 2, number) + 273.15) * 64), 2);
            registers[Bus + 0x32] = (byte)(running ? 1 : 0);
            Put(Bus + 0x33, (ulong)(Drift(45, 10, number + 1) * 512), 2);
            registers[Bus + 0x35] = (byte)(running ? 1 : 0);
        }

        protected override void Written(int address, byte[] data)
        {
            if (address == Bus + 0x23) registers[Bus + 0x21] &= (byte)~data[0];
        }
    }
}

namespace TelneVia.Devices
{
    /// <summary>
    /// An ENS220: part id 0x0320, a unique id, and pressure (1/64 Pa) and temperature (1/128 K).
    /// Each further simulated ENS220 sits about a metre higher, so its pressure is lower.
    /// </summary>
    internal class SimulatedEns220 : SimulatedRegisterSensor
    {
        private static int stacked;
        private readonly int level = stacked++;

        public SimulatedEns220()
        {
            Put(0x00, 0x0320, 2);
            Put(0x02, 0x22000000UL + (ulong)number, 4);
        }

        protected override void Measure()
        {
            Put(0x17, (ulong)((Drift(1013.25, 2) - 0.12 * level) * 100 * 64), 3);
            Put(0x1A, (ulong)((Drift(21, 1, number) + 273.15) * 128), 2);
        }
    }
}
