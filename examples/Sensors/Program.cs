/*
 * Runs a console demonstration across four sensor families. It takes each family's shared device
 * list and pauses 1.5 seconds. It then prints each listed device's identity, applies the setup
 * that family needs, and passes the device to Measure with a callback that formats its readings.
 * Measure starts the chip, prints three readings a second apart, stops the chip and prints where
 * its CSV logger is writing.
 */
using System;
using System.Threading;
using TelneVia.Devices;
using TelneVia.Devices.Apc1;
using TelneVia.Devices.Ens21x;
using TelneVia.Devices.Ens220;
using TelneVia.Usb.Hid;
using TelviTia.min.Data;

namespace Sensors
{
    /// <summary>
    /// Lists the plugged-in sensors, measures a few times on each, and names the CSV files written.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var apc1s = Apc1.SharedDeviceManager.Devices;
            var ens160s = DeviceManager.SharedInstance.Devices;
            var ens21xs = Ens21x.SharedDeviceManager.Devices;
            var ens220s = Ens220.SharedDeviceManager.Devices;
            Thread.Sleep(1500);

            foreach (var apc1 in apc1s)
            {
                Console.WriteLine($"APC1 {apc1.Serial}, firmware {apc1.FirmwareVersion}");
                Measure(apc1, apc1.Logger, () => $"PM2.5 {apc1.PM_2_5} ug/m3, TVOC {apc1.TVOC} ppb, eCO2 {apc1.ECO2} ppm, {apc1.T_comp:F1} °C, {apc1.RH_comp:F1} %RH, AQI {apc1.AQI}");
            }
            foreach (var ens160 in ens160s)
            {
                Console.WriteLine($"ENS160 {ens160.Serial}, bridge firmware {ens160.FirmwareVersion}, ENS210 {ens160.HasENS210}");
                // RHTCompensation_STANDARD is turned on only when HasENS210 is true, and off
                // otherwise.
                ens160.RHTCompensation_STANDARD = ens160.HasENS210;
                Measure(ens160, ens160.Logger, () => $"AQI {ens160.AQI}, TVOC {ens160.TVOC} ppb, eCO2 {ens160.ECO2} ppm, RS1 {ens160.RS1:F0} Ohm, {ens160.TemperatureCelsius:F1} °C, {ens160.RelativeHumidity:F1} %RH");
            }
            foreach (var ens21x in ens21xs)
            {
                Console.WriteLine($"{ens21x.ChipType} {ens21x.Serial}");
                // The chip is ACTIVE only for its measurement and is set back to IDLE once Measure
                // returns.
                ens21x.SetOperatingMode(Ens21x.OperatingMode.ACTIVE);
                Measure(ens21x, ens21x.Logger, () => $"{ens21x.TemperatureCelsius:F2} °C, {ens21x.RelativeHumidity:F1} %RH, {ens21x.AbsoluteHumidity:F2} g/m3, dew point {ens21x.DewPoint:F1} °C");
                ens21x.SetOperatingMode(Ens21x.OperatingMode.IDLE);
            }
            // With two or more ENS220s, the second becomes the co-device of the first, and the
            // loop below skips it. It is read only through the first, whose output then adds a
            // height difference. A third or later ENS220 is measured on its own.
            if (ens220s.Count > 1) ens220s[0].CoDevice = ens220s[1];
            foreach (var ens220 in ens220s)
            {
                if (ens220s.Count > 1 && ens220 == ens220s[1]) continue;
                Console.WriteLine($"ENS220 {ens220.Serial}" + (ens220.CoDevice != null ? $" with co-device {ens220.CoDevice.Serial}" : ""));
                ens220.WriteConfig();
                Measure(ens220, ens220.Logger, () => $"{ens220.PressureHectoPascal:F2} hPa, {ens220.TemperatureCelsius:F2} °C" + (ens220.CoDevice != null ? $", height difference {ens220.HeightDifference:F2} m" : ""));
            }
        }

        private static void Measure(Chip chip, CsvLogger logger, Func<string> readings)
        {
            // The readings callback runs right after each MeasurementUpdate, so every printed line
            // follows a fresh update, three lines per chip.
            chip.StartMeasurement();
            for (int i = 0; i < 3; i++)
            {
                chip.MeasurementUpdate();
                Console.WriteLine("  " + readings());
                Thread.Sleep(1000);
            }
            chip.StopMeasurement();
            Console.WriteLine($"  log: {logger.CurrentFilePath}");
        }
    }
}
