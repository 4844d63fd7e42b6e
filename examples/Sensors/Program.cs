using System;
using System.Threading;
using TelneVia.Devices.Apc1;

namespace Sensors
{
    /// <summary>
    /// Lists the plugged-in sensors, measures a few times on each, and names the CSV files written.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            foreach (var apc1 in Apc1.SharedDeviceManager.Devices)
            {
                Console.WriteLine($"APC1 {apc1.Serial}, firmware {apc1.FirmwareVersion}");
                apc1.StartMeasurement();
                for (int i = 0; i < 3; i++)
                {
                    apc1.MeasurementUpdate();
                    Console.WriteLine($"  PM2.5 {apc1.PM_2_5} ug/m3, TVOC {apc1.TVOC} ppb, eCO2 {apc1.ECO2} ppm, {apc1.T_comp:F1} °C, {apc1.RH_comp:F1} %RH, AQI {apc1.AQI}");
                    Thread.Sleep(1000);
                }
                apc1.StopMeasurement();
                Console.WriteLine($"  log: {apc1.Logger.CurrentFilePath}");
            }
        }
    }
}
