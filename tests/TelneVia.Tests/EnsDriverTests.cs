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
        private static byte[] Registers(ushort pid, int address, int length)
        {
            return UsbSerial.Enumerate(new[] { new UsbId(0x2A8A, pid) }).First().Read(address, length);
        }

        [Fact]
        public void Ens160MeasuresWithItsEns210AndWritesItsConfig()
        {
            var devices = DeviceManager.SharedInstance.Devices;
            Simulated.Plug("ENS160");
            var ens160 = devices.Single();
            Assert.True(ens160.Inited);
            Assert.True(ens160.HasENS210);
            Assert.Equal("1.0.0", ens160.FirmwareVersion);

            ens160.OpMode = ENS160.OperatingMode.Idle;
            ens160.WriteConfig();
            Assert.Equal(0x01, Registers(0x0160, 0x5210, 1)[0]);
            ens160.Logger.Enabled = false;
            ens160.StartMeasurement();
            Assert.False(ens160.MeasurementUpdate());

            ens160.OpMode = ENS160.OperatingMode.Standard;
            ens160.RHTCompensation_STANDARD = true;
            ens160.WriteConfig();
            Assert.True(ens160.MeasurementUpdate());
            ens160.StopMeasurement();
            Assert.InRange(ens160.TVOC, 40, 200);
            Assert.InRange(ens160.ECO2, 400 + 3 * ens160.TVOC, 403 + 3 * ens160.TVOC);
            Assert.InRange(ens160.RS1, 70000, 130000);
            Assert.InRange(ens160.TemperatureCelsius, 15, 30);
            Assert.Equal((ushort)((ens160.TemperatureCelsius + 273.15) * 64), BitConverter.ToUInt16(Registers(0x0160, 0x5213, 2), 0));
            Assert.NotEqual(ENS160.AirQualityIndex_UBA.Unknown, ens160.AQI);

            Assert.True(ens160.ResetBaseline());
            Assert.Equal(0x02, Registers(0x0160, 0x5210, 1)[0]);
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
            File.WriteAllBytes(file, new byte[] { 2, 5, 1 }.Concat(Enumerable.Range(0, 300).Select(i => (byte)i)).ToArray());
            var task = new ENS160.DownloadFirmwareTask(ens160, file);
            int progressChanges = 0;
            task.PropertyChanged += (s, e) => progressChanges += e.PropertyName == nameof(task.Progress) ? 1 : 0;
            Assert.True(task.Start().Result);
            Assert.Equal(100, task.Progress);
            Assert.Equal(5, progressChanges);
            Assert.Equal("2.5.1", ens160.FirmwareVersion);

            File.WriteAllBytes(file, new byte[] { 9 });
            Assert.False(new ENS160.DownloadFirmwareTask(ens160, file).Start().Result);
            Assert.Equal("2.5.1", ens160.FirmwareVersion);
        }

        [Fact]
        public void Ens21xMeasuresOnlyWhileActive()
        {
            var devices = Ens21x.SharedDeviceManager.Devices;
            Simulated.Plug("ENS210");
            var ens21x = devices.Single();
            Assert.Equal(ChipTypeIdentifier.ENS210, ens21x.ChipType);
            Assert.Equal("0000000021", ens21x.Serial.Substring(0, 10));
            ens21x.Logger.Enabled = false;
            ens21x.StartMeasurement();
            Assert.False(ens21x.MeasurementUpdate());
            ens21x.SetOperatingMode(Ens21x.OperatingMode.ACTIVE);
            Assert.Equal(0x03, Registers(0x0210, 0x21, 1)[0]);
            Assert.True(ens21x.MeasurementUpdate());
            Assert.InRange(ens21x.TemperatureCelsius, 15, 30);
            Assert.Equal(ens21x.TemperatureCelsius * 1.8 + 32, ens21x.TemperatureFahrenheit, 6);
            Assert.InRange(ens21x.RelativeHumidity, 30, 60);
            Assert.InRange(ens21x.AbsoluteHumidity, 4, 15);
            Assert.InRange(ens21x.DewPoint, ens21x.TemperatureCelsius - 20, ens21x.TemperatureCelsius);
            ens21x.SetOperatingMode(Ens21x.OperatingMode.IDLE);
            Assert.False(ens21x.MeasurementUpdate());
            ens21x.StopMeasurement();
        }

        [Fact]
        public void Ens220PairsACoDeviceWritesSettingsAndCalibratesHeight()
        {
            var devices = Ens220.SharedDeviceManager.Devices;
            Simulated.Plug("ENS220,ENS220");
            Assert.Equal(2, devices.Count);
            var ens220 = devices[0];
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
                Assert.Equal(new byte[] { 2 | 3 << 2, 0, 5 | 3 << 3, 10 }, serial.Read(0x07, 4));
            }

            ens220.Logger.Enabled = false;
            ens220.StartMeasurement();
            Assert.True(ens220.MeasurementUpdate());
            Assert.InRange(ens220.PressureHectoPascal, 1000, 1020);
            Assert.InRange(ens220.PressureHectoPascal - ens220.PressureHectoPascal2, 0.05, 0.5);
            Assert.InRange(ens220.HeightDifference, 0.4, 4);
            ens220.StopMeasurement();
            ens220.CalibrateHeight();
            Assert.Equal(0, ens220.HeightDifference, 6);
            ens220.CoDevice = null;
            Assert.True(double.IsNaN(ens220.PressureHectoPascal2));
        }

        [Fact]
        public void ASensorThatDoesNotAnswerIsReported()
        {
            Assert.Throws<ENSException>(() => new Ens21x(new FrameDevice()).Init(false));
            Assert.Throws<ENSException>(() => new Ens220(new FrameDevice()).Init(false));
            Assert.Throws<ENSException>(() => new ENS160(new FrameDevice()).Init(false));
            var silent = new Ens21x(new FrameDevice());
            silent.Init(true);
            Assert.False(silent.Inited);
            silent.StartMeasurement();
            Assert.False(silent.MeasurementUpdate());
        }
    }
}
