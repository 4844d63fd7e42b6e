/*
 * Writes ENS160 readings as CSV rows through a base logger. The header holds '#' metadata lines
 * and then the column names. Row reads the device's current properties each time it is called, so
 * its values are whatever the last update set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using TelviTia.min.Data;

namespace TelneVia.Usb.Hid
{
    public class MeasurementLogger : CsvLogger
    {
        private ENS160 device;

        public MeasurementLogger(ENS160 device, string delimiter = ";", string textQualifier = "", string newline = "\n") : base(delimiter, textQualifier, newline)
        {
            this.device = device;

            this.Name = "ENS160";
            this.uuid = GenUuid();
            // Log files go to a folder under the user's Personal (documents) folder.
            this.FolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString(), "#Ens160Dashboard");
        }

        #region Metadata

        /// <summary>
        /// The id is the device serial plus the current tick count, so each call gives a new id;
        /// with no device the base id is used.
        /// </summary>
        protected override String GenUuid()
        {
            if (device != null)
            {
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

            // The 'f' gives tenths of a second and 'zzz' the offset from UTC.
            h.Append("# DATE=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz") + newline);
            h.Append("# SOFTWARE=" + software + newline);
            h.Append("# SOFTWARE_VERSION=" + version + newline);
            h.Append("# SENSOR=" + device.Serial + newline);
            h.Append("# FIRMWARE=" + device.FirmwareVersion + newline);

            // The column order here must match the order of values that Row adds.
            Format(new[] { "Timestamp [Unix]", "Datetime [ISO8601]", "AQI", "TVOC [ppb]", "ECO2 [ppm]", "RS1 [Ohm]", "RS2 [Ohm]", "RS3 [Ohm]", "RS4 [Ohm]", "T [°C]", "RH [%]" }, h);

            return h.ToString();
        }

        public override string[] Row()
        {
            var o = new List<string>();
            var now = DateTime.Now;

            // Unix time in seconds with one decimal, e.g. 1234567 ms becomes 1234.6.
            o.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds() / 1000.0).ToString("F1", Locale));
            o.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", Locale));
            // The AQI goes out as its number without Locale, unlike the other columns.
            o.Add(((byte)device.AQI).ToString());
            o.Add(device.TVOC.ToString("N0", Locale));
            o.Add(device.ECO2.ToString("N0", Locale));
            // Rounded to whole ohms with Locale's group separators, e.g. 1048576 becomes 1,048,576
            // in an English locale.
            o.Add(device.RS1.ToString("N0", Locale));
            o.Add(device.RS2.ToString("N0", Locale));
            o.Add(device.RS3.ToString("N0", Locale));
            o.Add(device.RS4.ToString("N0", Locale));
            // Two decimals; before any valid ENS210 reading these are NaN and print as the
            // locale's NaN text.
            o.Add(device.TemperatureCelsius.ToString("N2", Locale));
            o.Add(device.RelativeHumidity.ToString("N2", Locale));

            return o.ToArray();
        }

        #endregion
    }
}
