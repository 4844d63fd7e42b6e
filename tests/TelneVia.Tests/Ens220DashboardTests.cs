/*
 * Tests the ENS220 dashboard's device service with a paired sensor and with a continuous run. The
 * first test initializes the service before any device is present and then plugs two sensors. The
 * service must select the first, attach the second as its CoDevice and raise DataBuffersChanged.
 * It then checks the registers written on start, height calibration while measuring and after
 * stopping, the buffers and the log. The second test lets the sensor set the pace with a zero
 * target interval and pumps the WPF dispatcher for 300 ms so timer-driven updates can run on this
 * thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using TelneVia.Devices;
using TelneVia.Devices.Ens220;
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.Services;
using TelneVia.Ens220Dashboard.Services.Interfaces;
using Xunit;

namespace TelneVia.Tests
{
    public class Ens220DashboardTests
    {
        [Fact]
        public void DeviceServicePairsACoDeviceMeasuresCalibratesAndLogs()
        {
            var devices = Ens220.SharedDeviceManager.Devices;
            var container = DashboardServices.Register<IDeviceService, DeviceService, IDataCacheService, DataCacheService>();
            var service = container.Resolve<IDeviceService>();
            var cache = container.Resolve<IDataCacheService>();
            int bufferChanges = 0;
            // Subscribed before Initialize so every buffer rebuild caused by arriving devices is
            // counted.
            cache.DataBuffersChanged += (s, e) => bufferChanges++;
            service.Initialize();
            // An empty plug leaves no device connected, so the pair that follows arrives while the
            // service is already initialized.
            Simulated.Plug("");
            Simulated.Plug("ENS220,ENS220");

            var ens220 = service.GetDeviceInterface();
            Assert.Same(devices[0], ens220);
            Assert.Same(devices[1], ens220.CoDevice);
            // The cache reported its buffers changed at least twice while the devices appeared.
            Assert.True(bufferChanges >= 2);
            ens220.Logger.FolderPath = TelviTiaMinTests.TempFolder();
            ens220.Logger.Interval = 0;

            ens220.Settings.OversamplingOfPressure = Ens220.Oversampling.O_7;
            service.StartMeasurement(new MeasurementOptions { EnableMovingAverage = true, MovingAverageSamples = Ens220.MovingAverageSamples.N_10 });
            Assert.True(service.GetIsMeasuring());
            foreach (var link in UsbSerial.Enumerate(new[] { new UsbId(0x2A8A, 0x0220) }))
            {
                // Both chips of the pair, main and co-device, must hold the same bytes; the 7 and
                // 10 match O_7 and N_10 set above, and only the low three bits at 0x09 are
                // compared.
                Assert.Equal(new byte[] { 1, 7, 10, 1 }, new[] { link.Read(0x06, 1)[0], (byte)(link.Read(0x09, 1)[0] & 7), link.Read(0x0A, 1)[0], link.Read(0x0B, 1)[0] });
            }
            Assert.True(ens220.MeasurementUpdate());
            // While measuring, calibration yields a nonzero HeightDifference; after stopping, the
            // same call must leave it at zero to six decimal places.
            service.CalibrateHeightDifference();
            Assert.NotEqual(0, ens220.HeightDifference);
            service.StopMeasurement();
            Assert.False(service.GetIsMeasuring());
            service.CalibrateHeightDifference();
            Assert.Equal(0, ens220.HeightDifference, 6);

            var buffers = cache.GetDataCacheBuffers();
            Assert.Equal(7, buffers.Count);
            // Each buffer holds a recorded sample that is a real number, not NaN, in its first
            // slot.
            Assert.All(buffers, b => Assert.True(b.End >= 0 && !double.IsNaN(b.Data[0]), b.Name));
            Assert.Equal(2, File.ReadAllLines(ens220.Logger.CurrentFilePath).Count(l => !l.StartsWith("#")));
        }

        [Fact]
        public void ContinuousModeMeasuresAtTheSensorsPace()
        {
            Simulated.Plug("ENS220");
            var container = DashboardServices.Register<IDeviceService, DeviceService, IDataCacheService, DataCacheService>();
            var service = container.Resolve<IDeviceService>();
            service.Initialize();
            var ens220 = service.GetDeviceInterface();
            ens220.Logger.Enabled = false;
            // The logger is off here, so only the buffers record the samples this test counts.
            ens220.Settings.OversamplingOfPressure = Ens220.Oversampling.O_0;

            var buffers = container.Resolve<IDataCacheService>().GetDataCacheBuffers();
            var before = buffers.Select(b => b.End).ToArray();
            // TargetIntervalMs 0 asks for samples as fast as the sensor delivers them, with O_0
            // pressure oversampling.
            service.StartMeasurement(new MeasurementOptions { TargetIntervalMs = 0 });
            // A nested dispatcher frame keeps the message loop running on this thread until the
            // 300 ms timer clears Continue, so dispatcher-driven measurement ticks can fire.
            var frame = new DispatcherFrame();
            var end = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            end.Tick += (s, e) => { end.Stop(); frame.Continue = false; };
            end.Start();
            Dispatcher.PushFrame(frame);
            service.StopMeasurement();

            // Each buffer must have grown by at least three samples within that window.
            Assert.All(buffers.Select((b, i) => b.End - before[i]), samples => Assert.True(samples >= 3));
        }
    }
}
