/*
 * Writes CSV logs for one Ens220 device and its co-device. The constructor sets the name, the
 * output folder and a uuid built from the device serial and the current ticks. Ens220.Init
 * refreshes that uuid through UpdateUuid. GenHead records the serials of both sensors and seven
 * column titles. Row samples the device's current pressure, temperature, co-device mirrors and
 * height difference as one line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using TelviTia.min.Data;

namespace TelneVia.Devices.Ens220
{
    public class MeasurementLogger : CsvLogger
    {
        private Ens220 device;

        public MeasurementLogger(Ens220 device, string delimiter = ";", string textQualifier = "", string newline = "\n") : base(delimiter, textQualifier, newline)
        {
            // Assigned before GenUuid below, which falls back to the base uuid while device is
            // null.
            this.device = device;

            this.Name = "Ens220";
            this.uuid = GenUuid();
            this.FolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString(), "#Ens220Dashboard");
        }

        #region Metadata

        protected override String GenUuid()
        {
            if (device != null)
            {
                // Ticks separate uuids generated at different times for the same serial.
                return device.Serial + "_" + DateTime.Now.Ticks;
            }
            else return base.GenUuid();
        }

        public void UpdateUuid()
        {
            this.uuid = GenUuid();
        }

        protected override string GenHead()
        {
            var h = new StringBuilder();

            var software = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();

            h.Append("# DATE=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz") + newline);
            h.Append("# SOFTWARE=" + software + newline);
            h.Append("# SOFTWARE_VERSION=" + version + newline);
            h.Append("# SENSOR=" + device.Serial + newline);
            // With no co-device the null-conditional yields null, so the line ends right after
            // "=".
            h.Append("# CO_SENSOR=" + device.CoDevice?.Serial + newline);

            // The seven titles match the order of the seven values in Row.
            Format(new[] { "Timestamp [Unix]", "Datetime [ISO8601]", "P [hPa]", "T [°C]", "P2 [hPa]", "T2 [°C]", "Height difference [m]" }, h);

            return h.ToString();
        }

        public override string[] Row()
        {
            var o = new List<string>();
            var now = DateTime.Now;

            // Milliseconds to seconds with one decimal, e.g. 1234567 ms gives "1234.6".
            o.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds() / 1000.0).ToString("F1", Locale));
            o.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", Locale));
            o.Add(device.PressureHectoPascal.ToString("F3", Locale));
            o.Add(device.TemperatureCelsius.ToString("F2", Locale));
            // Without a co-device these two columns and the height column hold NaN, formatted by
            // Locale.
            o.Add(device.PressureHectoPascal2.ToString("F3", Locale));
            o.Add(device.TemperatureCelsius2.ToString("F2", Locale));
            o.Add(device.HeightDifference.ToString("F2", Locale));

            return o.ToArray();
        }

        #endregion
    }
}
