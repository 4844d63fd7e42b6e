/*
 * Writes Apc1 readings as delimited text rows through the CsvLogger base class. The constructor
 * sets the logger's name, a uuid and a folder under the user's Personal folder. GenHead emits "#
 * "-prefixed metadata lines (time, entry assembly title and version, sensor serial, firmware),
 * followed by the column header row. Row reads the device's current property values in the same
 * column order, so the two methods must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using TelviTia.min.Data;
using System.Reflection;

namespace TelneVia.Devices.Apc1
{
    public class MeasurementLogger:CsvLogger
    {
        /// <summary>
        /// Both GenHead and Row read this device's properties on every call.
        /// </summary>
        private Apc1 device;

        public MeasurementLogger(Apc1 device, string delimiter = ";", string textQualifier = "", string newline = "\n") : base(delimiter, textQualifier, newline)
        {
            this.device = device;

            this.Name = "Apc1";
            this.uuid = GenUuid();
            this.FolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "#Apc1Dashboard");
        }

        #region Metadata

        /// <summary>
        /// Combines device.Serial with the current tick count, so each call yields a new id; it
        /// falls back to the base id when device is null or reading Serial throws.
        /// </summary>
        protected override String GenUuid()
        {
            if (device != null)
            {
                try
                {
                    return device.Serial + "_" + DateTime.Now.Ticks;
                }
                catch { return base.GenUuid(); }
            }
            else return base.GenUuid();
        }

        /// <summary>
        /// Call this to get a fresh uuid, for example once the device's serial can be read or a new
        /// log is started.
        /// </summary>
        public void UpdateUuid()
        {
            this.uuid = GenUuid();
        }

        protected override string GenHead()
        {
            var h = new StringBuilder();

            // Reads the title and version of the entry assembly, that is, the running application
            // rather than this library.
            var software = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();

            h.Append("# DATE=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz") + newline);
            h.Append("# SOFTWARE=" + software + newline);
            h.Append("# SOFTWARE_VERSION=" + version + newline);
            h.Append("# SENSOR=" + device.SensorSerial + newline);
            h.Append("# FIRMWARE=" + device.FirmwareVersion + newline);

            // There are 26 columns, and they must stay in step with Row; the "Reserved" column is
            // filled with device.NO2 there.
            List<string> header = new List<string>();
            header.Add("Timestamp [Unix]");
            header.Add("Datetime [ISO8601]");
            header.Add("PM1.0 [ug/m3]");
            header.Add("PM2.5 [ug/m3]");
            header.Add("PM10 [ug/m3]");
            header.Add("PM1.0 in air [ug/m3]");
            header.Add("PM2.5 in air [ug/m3]");
            header.Add("PM10 in air [ug/m3]");
            header.Add("# Particles>0.3um");
            header.Add("# Particles>0.5um");
            header.Add("# Particles>1.0um");
            header.Add("# Particles>2.5um");
            header.Add("# Particles>5.0um");
            header.Add("# Particles>10um");
            header.Add("TVOC [ppb]");
            header.Add("ECO2 [ppm]");
            header.Add("Reserved");

            header.Add("T_comp [°C]");
            header.Add("RH_comp [%]");
            header.Add("T_raw [°C]");
            header.Add("RH_raw [%]");
            header.Add("RS1 [Ohm]");
            header.Add("RS2 [Ohm]");
            header.Add("RS3 [Ohm]");
            header.Add("RS4 [Ohm]");
            header.Add("AQI");

            Format(header.ToArray(), h);

            return h.ToString();
        }

        public override string[] Row()
        {
            var o = new List<string>();
            var now = DateTime.Now;

            // Milliseconds are divided by 1000.0 and printed with one decimal, so 12345 ms becomes
            // "12.3" using Locale's decimal separator.
            o.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds()/1000.0).ToString("F1", Locale)); // Unix Timestamp
            o.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", Locale));

            // N0 rounds to a whole number and adds Locale's group separators, for example 1234
            // becomes "1,234" where the separator is a comma.
            o.Add(device.PM_1_0.ToString("N0", Locale));
            o.Add(device.PM_2_5.ToString("N0", Locale));
            o.Add(device.PM_10.ToString("N0", Locale));
            o.Add(device.PMInAir_1_0.ToString("N0", Locale));
            o.Add(device.PMInAir_2_5.ToString("N0", Locale));
            o.Add(device.PMInAir_10.ToString("N0", Locale));
            o.Add(device.NoParticles_0_3.ToString("N0", Locale));
            o.Add(device.NoParticles_0_5.ToString("N0", Locale));
            o.Add(device.NoParticles_1_0.ToString("N0", Locale));
            o.Add(device.NoParticles_2_5.ToString("N0", Locale));
            o.Add(device.NoParticles_5_0.ToString("N0", Locale));
            o.Add(device.NoParticles_10.ToString("N0", Locale));
            o.Add(device.TVOC.ToString("N0", Locale));
            o.Add(device.ECO2.ToString("N0", Locale));
            o.Add(device.NO2.ToString("N0", Locale));
            
            // Temperatures are printed with two decimals and humidities with one.
            o.Add(device.T_comp.ToString("N2", Locale));
            o.Add(device.RH_comp.ToString("N1", Locale));
            o.Add(device.T_raw.ToString("N2", Locale));
            o.Add(device.RH_raw.ToString("N1", Locale));
            o.Add(device.RS1.ToString("N0", Locale));
            o.Add(device.RS2.ToString("N0", Locale));
            o.Add(device.RS3.ToString("N0", Locale));
            o.Add(device.RS4.ToString("N0", Locale));
            // The cast prints the enum's number rather than its name, so Good is written as "2".
            o.Add(((byte)device.AQI).ToString());

            return o.ToArray();
        }

        #endregion



    }
}
