/*
 * Stand-in for the USB adapters and bridges and for the sensors behind them: no hardware is
 * reached. Which sensors are plugged in comes from the environment variable
 * TELNEVIA_SIMULATED_SENSORS, a comma list such as "APC1,ENS160,ENS210,ENS220,ENS220", read at
 * each enumeration, so changing it plugs and unplugs. Each entry is a simulated sensor with its
 * own VID:PID and a Windows-style serial such as USB\VID_1A86&PID_7523\SIM1 (counted per kind);
 * it keeps its state while unplugged and answers its protocol with values computed at each read.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace TelneVia.Devices
{
    public class UsbSerial : IOReadWrite
    {
        public const string SimulatedSensorsVariable = "TELNEVIA_SIMULATED_SENSORS";

        private static readonly Dictionary<string, (UsbId Id, Func<SimulatedSensor> Create)> kinds = new Dictionary<string, (UsbId, Func<SimulatedSensor>)>
        {
            { "APC1", (new UsbId(0x1A86, 0x7523), () => new SimulatedApc1()) },
            { "ENS210", (new UsbId(0x2A8A, 0x0210), () => new SimulatedEns21x()) },
            { "ENS220", (new UsbId(0x2A8A, 0x0220), () => new SimulatedEns220()) },
            { "ENS160", (new UsbId(0x2A8A, 0x0160), () => new SimulatedEns160()) },
        };
        private static readonly Dictionary<string, SimulatedSensor> sensors = new Dictionary<string, SimulatedSensor>();

        private readonly string serial;
        private readonly SimulatedSensor sensor;

        private UsbSerial(string serial, SimulatedSensor sensor)
        {
            this.serial = serial;
            this.sensor = sensor;
        }

        public static IEnumerable<UsbSerial> Enumerate(UsbId[] ids)
        {
            return PluggedSerials()
                .Where(plugged => ids.Any(id => id.Vid == plugged.Id.Vid && id.Pid == plugged.Id.Pid))
                .Select(plugged => new UsbSerial(plugged.Serial, sensors[plugged.Serial]))
                .ToList();
        }

        private static List<(string Serial, UsbId Id)> PluggedSerials()
        {
            var serials = new List<(string, UsbId)>();
            var counts = new Dictionary<string, int>();
            var names = (Environment.GetEnvironmentVariable(SimulatedSensorsVariable) ?? "").Split(',');
            lock (sensors)
            {
                foreach (var name in names.Select(n => n.Trim().ToUpperInvariant()).Where(kinds.ContainsKey))
                {
                    counts[name] = counts.TryGetValue(name, out int count) ? count + 1 : 1;
                    var id = kinds[name].Id;
                    var serial = $"USB\\VID_{id.Vid:X4}&PID_{id.Pid:X4}\\SIM{counts[name]}";
                    if (!sensors.ContainsKey(serial)) sensors[serial] = kinds[name].Create();
                    serials.Add((serial, id));
                }
            }
            return serials;
        }

        private bool IsPlugged => PluggedSerials().Any(plugged => plugged.Serial == serial);

        /// <summary>
        /// Opens the port with its line settings; false when the device is gone.
        /// </summary>
        public bool Init(int baudRate, Parity parity, int dataBits, StopBits stopBits, int timeout, int writeBufferSize, int readBufferSize)
        {
            return IsPlugged;
        }

        public string ReadSerialNumber()
        {
            return serial;
        }

        public void Write(int address, byte[] data)
        {
            if (IsPlugged) lock (sensor) sensor.Write(address, data);
        }

        /// <summary>
        /// Returns what the device answers, up to length bytes: fewer, or none, when it is silent
        /// or gone, as a read that times out.
        /// </summary>
        public byte[] Read(int address, int length)
        {
            if (!IsPlugged) return new byte[0];
            lock (sensor) return sensor.Read(address, length);
        }

        public void Clear()
        {
            lock (sensor) sensor.Clear();
        }
    }

    /// <summary>
    /// A simulated sensor behind a USB link.
    /// </summary>
    internal abstract class SimulatedSensor
    {
        private static readonly DateTime start = DateTime.Now;

        public abstract void Write(int address, byte[] data);
        public abstract byte[] Read(int address, int length);
        public virtual void Clear() { }

        /// <summary>
        /// A value that drifts slowly around its centre, different for each caller's phase.
        /// </summary>
        protected static double Drift(double centre, double amplitude, double phase = 0)
        {
            double t = (DateTime.Now - start).TotalSeconds;
            return centre + amplitude * Math.Sin(t / 30.0 + phase);
        }
    }
}
