using System;
using System.IO;
using System.Linq;
using DryIoc;
using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services;
using TelneVia.Apc1Dashboard.Services.Interfaces;
using TelneVia.Apc1Dashboard.ViewModels;
using TelneVia.Apc1Dashboard.ViewModels.Interfaces;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices.Apc1;
using Xunit;

namespace TelneVia.Tests
{
    public class Apc1DashboardTests
    {
        [Fact]
        public void DeviceServiceSelectsMeasuresFillsBuffersAndLogs()
        {
            // The device list is fetched before the sensor is plugged in, and the test later
            // expects this same collection to hold exactly the one plugged APC1.
            var devices = Apc1.SharedDeviceManager.Devices;
            Simulated.Plug("APC1");
            // Because both services are singletons in this container, the cache resolved after the
            // run is the one the device service filled during it.
            var container = DashboardServices.Register<IDeviceService, DeviceService, IDataCacheService, DataCacheService>();
            var service = container.Resolve<IDeviceService>();
            int changes = 0;
            service.MeasurementStateChanged += (s, e) => changes++;
            service.Initialize();

            var apc1 = service.GetDeviceInterface();
            Assert.Same(devices.Single(), apc1);
            Assert.True(service.GetBridgeInfo().IsInitialized);
            // Pointing the logger at a fresh temporary folder keeps this test's log file apart
            // from any other.
            apc1.Logger.FolderPath = TelviTiaMinTests.TempFolder();
            apc1.Logger.Interval = 0;

            service.StartMeasurement(MeasurementTimerMode.Manual);
            Assert.True(service.GetIsMeasuring());
            Assert.True(apc1.MeasurementUpdate());
            Assert.True(apc1.MeasurementUpdate());
            service.StopMeasurement();
            Assert.False(service.GetIsMeasuring());
            // Two state changes are expected across the one start and the one stop; the two
            // updates between them raise none.
            Assert.Equal(2, changes);

            var buffers = container.Resolve<IDataCacheService>().GetDataCacheBuffers();
            // The dashboard is expected to keep 25 buffers, and each must have received at least
            // one sample, so End is no longer negative.
            Assert.Equal(25, buffers.Count);
            Assert.All(buffers, b => Assert.True(b.End >= 0, b.Name));
            var rs1 = buffers.Single(b => b.Name == TelneVia.Apc1Dashboard.Localization.Strings.GraphsTypeRs1);
            // The buffer holds RS1 scaled by 0.001, so a reading of 100000 appears as 100; the
            // newest sample is read at index End and compared to 6 decimals.
            Assert.Equal(apc1.RS1 * 0.001, rs1.Data[rs1.End], 6);
            // Three lines that are not comments are expected: the column header plus one row for
            // each of the two updates.
            Assert.Equal(3, File.ReadAllLines(apc1.Logger.CurrentFilePath).Count(l => !l.StartsWith("#")));
        }
    }

    public static class DashboardServices
    {
        /// <summary>
        /// The services as the Apps register them; their view models and windows need
        /// PresentationFramework, which Mono lacks.
        /// </summary>
        public static Container Register<TDeviceService, TDevice, TDataCacheService, TDataCache>()
            where TDevice : TDeviceService where TDataCache : TDataCacheService
        {
            var container = new Container();
            // The where constraints make sure each implementation type can be registered under its
            // service type.
            container.Register<TDeviceService, TDevice>(Reuse.Singleton);
            container.Register<TDataCacheService, TDataCache>(Reuse.Singleton);
            container.Register<INotificationService, Notifications>(Reuse.Singleton);
            container.Register<IDialogService, Dialogs>(Reuse.Singleton);
            return container;
        }
    }

    public class Notifications : INotificationService
    {
        /// <summary>
        /// Only the most recent message is kept, with a prefix naming its kind; titles and details
        /// are dropped.
        /// </summary>
        public string Last;
        public void Success(string message, string title) => Last = "success: " + message;
        public void Error(string message, string title) => Last = "error: " + message;
        public void Exception(Exception exception, string message, string details, string title) => Last = "exception: " + exception.Message;
    }

    public class Dialogs : IDialogService
    {
        /// <summary>
        /// Both paths start as null, so a dialog "cancelled" is the default answer until a test
        /// sets them.
        /// </summary>
        public string Folder;
        public string File;
        public string OpenFolder(string title, string initialFolder) => Folder;
        public string OpenFile(string title, string filter) => File;
    }
}
