using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TelneVia.Devices;
using TelneVia.Devices.Apc1;
using Xunit;

namespace TelneVia.Tests
{
    /// <summary>
    /// Plugs simulated sensors in through the stand-in's environment variable.
    /// </summary>
    public static class Simulated
    {
        public static void Plug(string sensors)
        {
            Environment.SetEnvironmentVariable(UsbSerial.SimulatedSensorsVariable, sensors);
            // The fixed 1.3 s sleep is the time the tests allow for the manager to see the new
            // sensor list; callers that need more use WaitFor.
            Thread.Sleep(1300);
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // The condition is polled up to 50 times at 100 ms intervals, about 5 s in all; the
            // final call decides the result, so a condition met on the last try still counts.
            for (int i = 0; i < 50 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }
    }

    /// <summary>
    /// A link that answers each read with the next of the given frames.
    /// </summary>
    public class FrameDevice : IOReadWrite
    {
        public readonly Queue<byte[]> Frames = new Queue<byte[]>();
        public string ReadSerialNumber() => "FRAMES";
        public void Write(int address, byte[] data) { }
        /// <summary>
        /// Each read returns the whole next frame, whatever address and length are asked for; once
        /// the queue is empty it returns nothing, like a silent device.
        /// </summary>
        public byte[] Read(int address, int length) => Frames.Count > 0 ? Frames.Dequeue() : new byte[0];
        public void Clear() { }

        public static byte[] Measurement(ushort eco2, bool goodChecksum = true)
        {
            var frame = new byte[64];
            frame[0] = 0x42; frame[1] = 0x4D; frame[3] = 60;
            frame[7] = 25;      // PM2.5
            // eCO2 is stored big-endian: 450 (0x01C2) gives byte 30 = 0x01 and byte 31 = 0xC2.
            frame[31] = (byte)eco2; frame[30] = (byte)(eco2 >> 8);
            frame[34] = 0x00; frame[35] = 215;  // 21.5 °C
            frame[42] = 0x00; frame[43] = 0x01; frame[44] = 0x86; frame[45] = 0xA0;    // 100000 Ohm
            frame[58] = 2;
            // The checksum is the plain sum of bytes 0 to 61, stored big-endian in bytes 62 and
            // 63; adding 1 for a bad frame breaks only the checksum and leaves the data intact.
            int sum = frame.Take(62).Sum(b => b) + (goodChecksum ? 0 : 1);
            frame[62] = (byte)(sum >> 8); frame[63] = (byte)sum;
            return frame;
        }
    }

    public class Apc1Tests
    {
        [Fact]
        public void SimulatedApc1IsFoundInitedMeasuredAndLogged()
        {
            var devices = Apc1.SharedDeviceManager.Devices;
            Simulated.Plug("APC1");
            var apc1 = devices.Single();
            Assert.True(apc1.Inited);
            // The serial is built from the APC1's VID 1A86 and PID 7523, and SIM1 because it is
            // the first APC1 in the list.
            Assert.Equal("USB\\VID_1A86&PID_7523\\SIM1", apc1.RawSerial);
            // The simulated version frame carries 7 in bytes 19 and 20, and the driver is expected
            // to report it as "7".
            Assert.Equal("7", apc1.FirmwareVersion);
            Assert.Equal(apc1.UniqueDeviceId.ToString("X"), apc1.Serial);

            apc1.Logger.FolderPath = TelviTiaMinTests.TempFolder();
            apc1.Logger.Interval = 0;
            int newData = 0;
            apc1.NewData += () => newData++;
            Assert.Equal(1000, apc1.StartMeasurement());
            Assert.True(apc1.MeasurementUpdate());
            Assert.True(apc1.MeasurementUpdate());
            apc1.StopMeasurement();
            // After the stop an update fails and raises no NewData, so the count stays at the two
            // successful updates.
            Assert.False(apc1.MeasurementUpdate());
            Assert.Equal(2, newData);

            Assert.InRange(apc1.PM_2_5, 1, 100);
            Assert.InRange(apc1.NoParticles_0_3, 1, 10000);
            // The simulated eCO2 is 400 plus twice a TVOC that drifts from 50 to 250, so it stays
            // between 500 and 900.
            Assert.InRange(apc1.ECO2, 400, 1000);
            Assert.InRange(apc1.T_comp, 15, 30);
            Assert.InRange(apc1.RH_comp, 30, 60);
            // The simulated fourth resistance drifts 20000 around 400000, inside the asserted
            // range.
            Assert.InRange(apc1.RS4, 300000, 500000);
            Assert.NotEqual(Apc1.AirQualityIndex_UBA.Unknown, apc1.AQI);

            var lines = File.ReadAllLines(apc1.Logger.CurrentFilePath);
            Assert.StartsWith("# DATE=", lines[0]);
            Assert.Contains(lines, l => l.StartsWith("Timestamp [Unix];"));
            Assert.Equal(3, lines.Count(l => !l.StartsWith("#")));
            // A data row is expected to hold 26 fields separated by semicolons.
            Assert.Equal(26, lines[lines.Length - 1].Split(';').Length);
        }

        [Fact]
        public void OperatingAndMeasurementModesChange()
        {
            var devices = Apc1.SharedDeviceManager.Devices;
            Simulated.Plug("APC1");
            var apc1 = devices.Single();
            // From idle, the simulated APC1 does not acknowledge the switch back to standard, so
            // the result of the StartMeasurement below is not asserted.
            Assert.True(apc1.SetOperatingMode(Apc1.OperatingMode.IDLE));
            Assert.Equal(Apc1.OperatingMode.IDLE, apc1.OpMode);
            apc1.StartMeasurement();
            Assert.Equal(Apc1.OperatingMode.STANDARD, apc1.OpMode);

            Assert.True(apc1.SetMeasurementMode(Apc1.MeasurementMode.ACTIVE));
            // In active mode the simulated APC1 produces a measurement on any read that finds its
            // queue empty, so the update succeeds without a request.
            Assert.True(apc1.MeasurementUpdate());
            Assert.True(apc1.SetMeasurementMode(Apc1.MeasurementMode.PASSIVE));
            apc1.StopMeasurement();
            Assert.Equal(Apc1.OperatingMode.IDLE, apc1.OpMode);
            // This leaves the shared simulated APC1 in standard mode rather than idle.
            apc1.SetOperatingMode(Apc1.OperatingMode.STANDARD);
        }

        [Fact]
        public void FramesWithABadChecksumOrNoEco2AreRejected()
        {
            var link = new FrameDevice();
            var apc1 = new Apc1(link);
            // Logging is turned off, so this test writes no log file.
            apc1.Logger.Enabled = false;
            apc1.StartMeasurement();
            link.Frames.Enqueue(FrameDevice.Measurement(450));
            Assert.True(apc1.MeasurementUpdate());
            Assert.Equal(25, apc1.PM_2_5);
            Assert.Equal(450, apc1.ECO2);
            Assert.Equal(21.5, apc1.T_comp, 6);
            Assert.Equal(100000, apc1.RS1);
            Assert.Equal(Apc1.AirQualityIndex_UBA.Good, apc1.AQI);

            link.Frames.Enqueue(FrameDevice.Measurement(500, goodChecksum: false));
            link.Frames.Enqueue(FrameDevice.Measurement(0));
            Assert.False(apc1.MeasurementUpdate());
            Assert.False(apc1.MeasurementUpdate());
            // Both rejected frames leave the last good reading in place.
            Assert.Equal(450, apc1.ECO2);
        }

        [Fact]
        public void UnpluggedDeviceBecomesZombieIsRemovedAndFoundAgain()
        {
            var manager = Apc1.SharedDeviceManager;
            Simulated.Plug("APC1,APC1");
            var second = manager.Devices.Single(d => d.RawSerial.EndsWith("SIM2"));
            manager.AutoRemoveZombies = false;
            // Plugging in only one APC1 drops SIM2 from the list, so every read on it returns
            // nothing.
            Simulated.Plug("APC1");
            Assert.True(second.IsZombie);
            Assert.False(second.MeasurementUpdate());
            Simulated.Plug("APC1,APC1");
            // With automatic removal off, replugging revives the same Apc1 object.
            Assert.False(second.IsZombie);

            manager.AutoRemoveZombies = true;
            Simulated.Plug("APC1");
            Assert.DoesNotContain(second, manager.Devices);
            Simulated.Plug("APC1,APC1");
            // A removed device comes back as a new object, and it can take longer than Plug's
            // sleep to appear, so the test polls.
            Assert.True(Simulated.WaitFor(() => manager.Devices.Count == 2));
            Assert.NotSame(second, manager.Devices.Single(d => d.RawSerial.EndsWith("SIM2")));
        }
    }
}
