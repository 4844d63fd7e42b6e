/*
 * Runs the ENS21x dashboard's device service through one manual measurement cycle on a single
 * simulated ENS210 and checks what it leaves behind: the sensor mode, the cached buffers and the
 * logged rows. Starting a measurement puts the chip in ACTIVE mode and stopping it returns it to
 * IDLE, after which updates fail.
 */
using System.IO;
using System.Linq;
using TelneVia.Devices;
using TelneVia.Devices.Ens21x;
using TelneVia.Ens21xDashboard.Localization;
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services;
using TelneVia.Ens21xDashboard.Services.Interfaces;
using Xunit;

namespace TelneVia.Tests
{
    public class Ens21xDashboardTests
    {
        [Fact]
        public void DeviceServiceSelectsSwitchesModesFillsBuffersAndLogs()
        {
            var devices = Ens21x.SharedDeviceManager.Devices;
            Simulated.Plug("ENS210");
            var container = DashboardServices.Register<IDeviceService, DeviceService, IDataCacheService, DataCacheService>();
            var service = container.Resolve<IDeviceService>();
            service.Initialize();

            var ens21x = service.GetDeviceInterface();
            Assert.Same(devices.Single(), ens21x);
            Assert.Equal(ChipTypeIdentifier.ENS210, service.GetBridgeInfo().ChipType);
            // The logger writes into a fresh folder with no interval, so the file checked below
            // holds only this run's rows.
            ens21x.Logger.FolderPath = TelviTiaMinTests.TempFolder();
            ens21x.Logger.Interval = 0;

            service.StartMeasurement(MeasurementTimerMode.Manual);
            Assert.True(service.GetIsMeasuring());
            Assert.Equal(Ens21x.OperatingMode.ACTIVE, ens21x.Mode);
            for (int i = 0; i < 3; i++) Assert.True(ens21x.MeasurementUpdate());
            service.StopMeasurement();
            Assert.False(service.GetIsMeasuring());
            Assert.Equal(Ens21x.OperatingMode.IDLE, ens21x.Mode);
            // In IDLE mode MeasurementUpdate returns false, so nothing further reaches the buffers
            // or the log.
            Assert.False(ens21x.MeasurementUpdate());

            var buffers = container.Resolve<IDataCacheService>().GetDataCacheBuffers();
            Assert.Equal(6, buffers.Count);
            // One sample a measurement, the first already with both values; humidity only on change.
            Assert.All(buffers.Where(b => b.Name != Strings.GraphsTypeRelativeHumidity), b => Assert.True(b.End == 2 && b.Data[0] > 0, b.Name));
            // Four data rows are expected, one more than the three explicit updates; lines
            // starting with # are header lines and are skipped.
            Assert.Equal(4, File.ReadAllLines(ens21x.Logger.CurrentFilePath).Count(l => !l.StartsWith("#")));
        }
    }
}
