/*
 * Runs the ENS160 dashboard's device service end to end against a simulated bridge. It plugs one
 * sensor, resolves the service from the container, selects that device, writes an operating mode
 * and runs one manual measurement, then checks baseline resets, the cached buffers and the log
 * file that measurement left. Finally it checks that the selection follows the device list as
 * sensors are plugged and unplugged. The logger's folder and interval are set before measuring, so
 * the file at CurrentFilePath holds only the rows this test produced.
 */
using System.IO;
using System.Linq;
using TelneVia.Devices;
using TelneVia.Ens160Dashboard.Models;
using TelneVia.Ens160Dashboard.Services;
using TelneVia.Ens160Dashboard.Services.Interfaces;
using TelneVia.Usb.Hid;
using Xunit;

namespace TelneVia.Tests
{
    public class Ens160DashboardTests
    {
        [Fact]
        public void DeviceServiceSelectsMeasuresWritesTheModeAndResetsBaselines()
        {
            // Taken before plugging and checked again later, so this must be the live collection
            // the manager updates as devices come and go.
            var devices = DeviceManager.SharedInstance.Devices;
            Simulated.Plug("ENS160");
            var container = DashboardServices.Register<IDeviceService, DeviceService, IDataCacheService, DataCacheService>();
            var service = container.Resolve<IDeviceService>();
            service.Initialize();

            var ens160 = service.GetDeviceInterface();
            Assert.Same(devices.Single(), ens160);
            Assert.Equal(ChipType.ENS160, service.GetBridgeInfo().ChipType);
            Assert.True(ens160.RHTCompensation_STANDARD);
            ens160.Logger.FolderPath = TelviTiaMinTests.TempFolder();
            ens160.Logger.Interval = 0;

            ens160.OpMode = ENS160.OperatingMode.LowPower;
            service.WriteConfig();
            // Opens the device's serial link by USB vendor and product id to read back what
            // WriteConfig put on the chip.
            var link = UsbSerial.Enumerate(new[] { new UsbId(0x2A8A, 0x0160) }).Single();
            Assert.Equal(0x03, link.Read(0x5210, 1)[0]);

            service.StartMeasurement(MeasurementTimerMode.Manual);
            Assert.True(service.GetIsMeasuring());
            // A baseline reset is refused while a measurement runs and succeeds once
            // StopMeasurement has been called; the register read after it shows the reset left the
            // mode byte as written.
            Assert.False(service.ResetBaselines());
            Assert.True(ens160.MeasurementUpdate());
            service.StopMeasurement();
            Assert.False(service.GetIsMeasuring());
            Assert.True(service.ResetBaselines());
            Assert.Equal(0x03, link.Read(0x5210, 1)[0]);

            var buffers = container.Resolve<IDataCacheService>().GetDataCacheBuffers();
            // End is the index of the last sample and is -1 while a buffer is empty, so every
            // buffer must have recorded at least once.
            Assert.Equal(9, buffers.Count);
            Assert.All(buffers, b => Assert.True(b.End >= 0, b.Name));
            // With Interval 0 each update may log; lines starting with # are header lines, so only
            // data rows are counted.
            Assert.Equal(2, File.ReadAllLines(ens160.Logger.CurrentFilePath).Count(l => !l.StartsWith("#")));

            Simulated.Plug("ENS160,ENS160");
            Assert.True(Simulated.WaitFor(() => devices.Count == 2));
            // The second device is selected and then unplugged, and the service must fall back to
            // the one that remains.
            service.SelectDeviceInterface(devices[1]);
            Simulated.Plug("ENS160");
            Assert.True(Simulated.WaitFor(() => devices.Count == 1));
            Assert.Same(devices.Single(), service.GetDeviceInterface());
        }
    }
}
