/*
 * Part of the UsbSerial stand-in: a simulated ENS160 on its USB bridge, with an ENS210 beside it.
 * The high byte of an address selects the bus device: 0x00 the bridge (firmware version, info
 * block of trims, firmware download), 0x52 the ENS160, 0x43 the ENS210. The ENS160 has new data
 * while it runs in standard or low-power mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.Devices
{
    internal class SimulatedEns160 : SimulatedRegisterSensor
    {
        private readonly SimulatedEns21x ens210 = new SimulatedEns21x(0x43);
        private readonly List<byte> image = new List<byte>();

        public SimulatedEns160()
        {
            registers[0x00] = 1;
            for (int i = 0; i < 8; i++) Put(0x04 + 2 * i, (ulong)(1000 * number + i), 2);
            Put(0x5200, 0x0160, 2);
        }

        public override void Write(int address, byte[] data)
        {
            if (address >> 8 == 0x43) ens210.Write(address, data);
            else base.Write(address, data);
        }

        public override byte[] Read(int address, int length)
        {
            return address >> 8 == 0x43 ? ens210.Read(address, length) : base.Read(address, length);
        }

        protected override void Written(int address, byte[] data)
        {
            if (address == 0x5210 && data[0] == 0xF0) registers[0x5210] = 0x00;
            if (address == 0x40) Download(data[0] | data[1] << 8, data.Skip(2));
            if (address == 0x20 && data[0] == 0x01)
            {
                image.Clear();
                registers[0x21] = 0x01;
            }
            if (address == 0x20 && data[0] == 0x02) Commit(data[1] | data[2] << 8, data[3] | data[4] << 8);
        }

        private void Download(int offset, IEnumerable<byte> block)
        {
            foreach (var b in block)
            {
                while (image.Count <= offset) image.Add(0);
                image[offset++] = b;
            }
        }

        /// <summary>
        /// Takes the image when its length and sum match; its first three bytes are its version.
        /// </summary>
        private void Commit(int length, int sum)
        {
            bool valid = image.Count == length && length >= 3 && (image.Sum(b => b) & 0xFFFF) == sum;
            if (valid) image.CopyTo(0, registers, 0x00, 3);
            registers[0x21] = (byte)(valid ? 0x02 : 0x03);
        }

        protected override void Measure()
        {
            bool sensing = registers[0x5210] == 0x02 || registers[0x5210] == 0x03;
            registers[0x5220] = (byte)(sensing ? 0x82 : 0x00);
            double tvoc = Drift(120, 80, number);
            registers[0x5221] = (byte)Math.Min(5, 1 + (int)(tvoc / 50));
            Put(0x5222, (ulong)tvoc, 2);
            Put(0x5224, (ulong)(400 + 3 * tvoc), 2);
            for (int i = 0; i < 4; i++) Put(0x5248 + 2 * i, (ulong)(Math.Log(Drift(100000 * (i + 1), 20000, i), 2) * 2048), 2);
        }
    }
}
