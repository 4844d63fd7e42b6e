/*
 * Part of the UsbSerial stand-in: a simulated APC1 on a CH340 USB-serial adapter. It answers the
 * 7-byte command frames (42 4D CMD PH PL CSH CSL) with 8-byte acknowledgements, 64-byte
 * measurements and the 23-byte sensor version, each with its big-endian checksum. It starts idle,
 * and a wake from idle is not acknowledged; in active mode it streams measurements.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.Devices
{
    internal class SimulatedApc1 : SimulatedSensor
    {
        private static int created;

        private readonly Queue<byte> output = new Queue<byte>();
        private readonly ulong uid = 0xA9C1000000000000UL + (ulong)++created;
        private bool standard;
        private bool active;

        public override void Write(int address, byte[] data)
        {
            if (data.Length != 7 || data[0] != 0x42 || data[1] != 0x4D || Sum(data, 5) != (data[5] << 8) + data[6]) return;
            byte command = data[2];
            byte param = data[4];
            switch (command)
            {
                case 0xE1:
                    if (!standard) return;
                    active = param == 1;
                    Answer(new byte[] { 0x42, 0x4D, 0x00, 0x04, command, param, 0, 0 });
                    break;
                case 0xE2:
                    if (standard) Answer(Measurement());
                    break;
                case 0xE4:
                    bool wasStandard = standard;
                    standard = param == 1;
                    if (wasStandard) Answer(new byte[] { 0x42, 0x4D, 0x00, 0x04, command, param, 0, 0 });
                    break;
                case 0xE9:
                    if (standard) Answer(Version());
                    break;
            }
        }

        public override byte[] Read(int address, int length)
        {
            if (output.Count == 0 && standard && active) Answer(Measurement());
            var data = new List<byte>();
            while (data.Count < length && output.Count > 0) data.Add(output.Dequeue());
            return data.ToArray();
        }

        public override void Clear()
        {
            output.Clear();
        }

        private void Answer(byte[] frame)
        {
            int sum = Sum(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)(sum >> 8);
            frame[frame.Length - 1] = (byte)sum;
            foreach (var b in frame) output.Enqueue(b);
        }

        private byte[] Version()
        {
            var frame = new byte[23];
            frame[0] = 0x42;
            frame[1] = 0x4D;
            frame[3] = 19;
            Put(frame, 10, uid, 8);
            Put(frame, 19, 7, 2);
            return frame;
        }

        private byte[] Measurement()
        {
            var frame = new byte[64];
            frame[0] = 0x42;
            frame[1] = 0x4D;
            frame[3] = 60;
            double pm = Drift(12, 6);
            Put(frame, 4, (ulong)pm, 2);
            Put(frame, 6, (ulong)(pm * 1.5), 2);
            Put(frame, 8, (ulong)(pm * 2), 2);
            Put(frame, 10, (ulong)(pm * 0.9), 2);
            Put(frame, 12, (ulong)(pm * 1.4), 2);
            Put(frame, 14, (ulong)(pm * 1.8), 2);
            for (int i = 0; i < 6; i++) Put(frame, 16 + 2 * i, (ulong)(pm * 100 / (i + 1)), 2);
            double tvoc = Drift(150, 100, 1);
            Put(frame, 28, (ulong)tvoc, 2);
            Put(frame, 30, (ulong)(400 + 2 * tvoc), 2);
            Put(frame, 34, (ulong)(Drift(22.5, 2, 2) * 10), 2);
            Put(frame, 36, (ulong)(Drift(45, 10, 3) * 10), 2);
            Put(frame, 38, (ulong)(Drift(24.5, 2, 2) * 10), 2);
            Put(frame, 40, (ulong)(Drift(40, 10, 3) * 10), 2);
            for (int i = 0; i < 4; i++) Put(frame, 42 + 4 * i, (ulong)Drift(100000 * (i + 1), 20000, i), 4);
            frame[58] = (byte)Math.Min(5, 1 + (int)(tvoc / 60));
            frame[60] = 0x07;
            return frame;
        }

        private static void Put(byte[] frame, int index, ulong value, int length)
        {
            for (int i = length - 1; i >= 0; i--, value >>= 8) frame[index + i] = (byte)value;
        }

        private static int Sum(byte[] data, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++) sum += data[i];
            return sum & 0xFFFF;
        }
    }
}
