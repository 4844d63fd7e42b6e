/*
 * Checks the sensor drivers directly, without the dashboard services. It covers the ENS160's info
 * block and firmware download, and an ENS220 paired with a co-device writing its settings and
 * measuring. It also covers how each driver reacts when its frame device never answers. Devices
 * come from simulated plugs through the shared device managers, and register contents are read
 * back over the USB serial link to see what a driver wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using TelneVia.Devices;
using TelneVia.Devices.Ens21x;
using TelneVia.Devices.Ens220;
using TelneVia.Usb.Hid;
using TelneVia.Usb.Utilities;
using Xunit;

namespace TelneVia.Tests
{
    public class EnsDriverTests
    {
        [Fact]
        public void Ens160ReadsItsInfoBlock()
        {
            var devices = DeviceManager.SharedInstance.Devices;
            Simulated.Plug("ENS160");
            var ens160 = devices.Single();
            Assert.True(ens160.HasENS210);
            // The info block goes through JSON and back into InfoBlock so the trims are read as a
            // serializer sees them; the last must be seven above the first.
            var trims = new JavaScriptSerializer().Deserialize<InfoBlock>(ens160.ReadInfoBlock().ToJson()).Trims;
            Assert.Equal(8, trims.Length);
            Assert.Equal(trims[0] + 7, trims[7]);
        }

        [Fact]
        public void Ens160FirmwareDownloadReportsProgressAndTheNewVersion()
        {
            var devices = DeviceManager.SharedInstance.Devices;
            Simulated.Plug("ENS160");
            var ens160 = devices.Single();
            string file = Path.Combine(TelviTiaMinTests.TempFolder(), "firmware.bin");
            // The image is three bytes 2, 5, 1 followed by 300 payload bytes; after the download
            // the device must report version 2.5.1.
            File.WriteAllBytes(file, new byte[] { 2, 5, 1 }.Concat(Enumerable.Range(0, 300).Select(i => (byte)i)).ToArray());
            var task = new ENS160.DownloadFirmwareTask(ens160, file);
            int progressChanges = 0;
            // Counts only Progress notifications; other property changes add zero.
            task.PropertyChanged += (s, e) => progressChanges += e.PropertyName == nameof(task.Progress) ? 1 : 0;
            Assert.True(task.Start().Result);
            Assert.Equal(100, task.Progress);
            // Five Progress notifications for this image, ending at 100.
            Assert.Equal(5, progressChanges);
            Assert.Equal("2.5.1", ens160.FirmwareVersion);

            // A one-byte file makes the download return false and leaves the reported version
            // unchanged.
            File.WriteAllBytes(file, new byte[] { 9 });
            Assert.False(new ENS160.DownloadFirmwareTask(ens160, file).Start().Result);
            Assert.Equal("2.5.1", ens160.FirmwareVersion);
        }

        [Fact]
        public void Ens220PairsACoDeviceAndWritesItsSettings()
        {
            var devices = Ens220.SharedDeviceManager.Devices;
            Simulated.Plug("ENS220,ENS220");
            Assert.True(Simulated.WaitFor(() => devices.Count == 2));
            var ens220 = devices[0];
            // With the co-device set, WriteConfig reaches both chips, which the loop over every
            // linked device checks.
            ens220.CoDevice = devices[1];
            ens220.Settings.SetData(new Ens220.MeasurementSettings
            {
                PressureConversionTime = Ens220.PressureConversionTime.Trep_2,
                PressureTemperatureRatio = Ens220.PressureTemperatureRatio.R_3,
                OversamplingOfPressure = Ens220.Oversampling.O_5,
                OversamplingOfTemperature = Ens220.Oversampling.O_3,
                MovingAverageSamples = Ens220.MovingAverageSamples.N_10,
            });
            ens220.WriteConfig();
            foreach (var serial in UsbSerial.Enumerate(new[] { new UsbId(0x2A8A, 0x0220) }))
            {
                // Four bytes from 0x07: 2 | 3 << 2 is 14 for the conversion time and ratio, then
                // 0, then 5 | 3 << 3 is 29 for the two oversamplings, then 10 for the average
                // count.
                Assert.Equal(new byte[] { 2 | 3 << 2, 0, 5 | 3 << 3, 10 }, serial.Read(0x07, 4));
            }

            ens220.Logger.Enabled = false;
            ens220.StartMeasurement();
            Assert.True(ens220.MeasurementUpdate());
            Assert.InRange(ens220.PressureHectoPascal, 1000, 1020);
            // The co-device reads a slightly lower pressure, and the derived height difference
            // must lie between 0.4 and 4.
            Assert.InRange(ens220.PressureHectoPascal - ens220.PressureHectoPascal2, 0.05, 0.5);
            Assert.InRange(ens220.HeightDifference, 0.4, 4);
            ens220.StopMeasurement();
            // Once unpaired, the second pressure reads NaN.
            ens220.CoDevice = null;
            Assert.True(double.IsNaN(ens220.PressureHectoPascal2));
        }

        [Fact]
        public void ASensorThatDoesNotAnswerIsReported()
        {
            // A FrameDevice with nothing behind it: Init(false) throws ENSException for each of
            // the three drivers.
            Assert.Throws<ENSException>(() => new Ens21x(new FrameDevice()).Init(false));
            Assert.Throws<ENSException>(() => new Ens220(new FrameDevice()).Init(false));
            Assert.Throws<ENSException>(() => new ENS160(new FrameDevice()).Init(false));
            // Init(true) does not throw; the driver stays not inited and later measurement updates
            // return false.
            var silent = new Ens21x(new FrameDevice());
            silent.Init(true);
            Assert.False(silent.Inited);
            silent.StartMeasurement();
            Assert.False(silent.MeasurementUpdate());
        }
    }
}
