/*
 * Writes CSV logs for one Ens21x device. The constructor sets the log name, output folder and a
 * uuid made from the device serial and the current ticks. Ens21x.Init calls UpdateUuid once the
 * chip's real serial is known. GenHead writes commented metadata lines and the column titles. Row
 * samples the device's current properties, producing one line per measurement update.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using TelviTia.min.Data;

namespace TelneVia.Devices.Ens21x
{
    public class MeasurementLogger : CsvLogger
    {
        private Ens21x device;

        public MeasurementLogger(Ens21x device, string delimiter = ";", string textQualifier = "", string newline = "\n") : base(delimiter, textQualifier, newline)
        {
            // The device must be assigned before GenUuid runs below; GenUuid falls back to the
            // base uuid when device is null.
            this.device = device;

            this.Name = "Ens21x";
            this.uuid = GenUuid();
            this.FolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString(), "#Ens21xDashboard");
        }

        #region Metadata

        protected override String GenUuid()
        {
            if (device != null)
            {
                // Appending DateTime.Now.Ticks separates uuids generated at different times for
                // the same serial.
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
            h.Append("# SENSOR=" + device.ChipType + " " + device.Serial + newline);

            // The eight titles are in the same order as the eight values Row returns.
            Format(new[] { "Timestamp [Unix]", "Datetime [ISO8601]", "T [°C]", "T [°F]", "T [K]", "RH [%]", "AH [g/m3]", "Dew point [°C]" }, h);

            return h.ToString();
        }

        public override string[] Row()
        {
            var o = new List<string>();
            var now = DateTime.Now;

            // Unix milliseconds become seconds with one decimal: 1234567 ms gives "1234.6".
            o.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds() / 1000.0).ToString("F1", Locale));
            o.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", Locale));
            o.Add(device.TemperatureCelsius.ToString("N2", Locale));
            o.Add(device.TemperatureFahrenheit.ToString("N2", Locale));
            o.Add(device.TemperatureKelvin.ToString("N2", Locale));
            o.Add(device.RelativeHumidity.ToString("N2", Locale));
            o.Add(device.AbsoluteHumidity.ToString("N2", Locale));
            o.Add(device.DewPoint.ToString("N2", Locale));

            return o.ToArray();
        }

        #endregion
    }
}
