/*
 * Drives an ENS160 gas sensor on a USB serial bridge through register reads and writes, and finds
 * such devices for a shared manager. Init checks the part id, notes whether an ENS210 answers and
 * reads the bridge firmware version; StartMeasurement writes the configuration and starts the CSV
 * logger before handing off to the base class. InternalMeasurementUpdate reads temperature and
 * humidity, optionally feeds them back for compensation, then decodes status, AQI, TVOC, eCO2 and
 * four raw resistances into bindable properties. A nested task writes firmware images in 64-byte
 * blocks, and DeviceManager keeps one object per serial number.
 */
using TelviTia.min.Data;
using TelneVia.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia.Usb.Hid
{
    public enum ChipType
    {
        Unknown,
        ENS160
    }

    /// <summary>
    /// The trims that the bridge keeps for its sensor.
    /// </summary>
    public class InfoBlock
    {
        /// <summary>
        /// Eight 16-bit values decoded from the 16-byte info block in the byte order BitConverter
        /// uses on the host.
        /// </summary>
        public ushort[] Trims { get; set; }
    }

    /// <summary>
    /// ENS160 gas sensor on its USB bridge, which may also carry an ENS210 for temperature and
    /// humidity. Addresses carry the bus address in their high byte: 0x00 is the bridge itself,
    /// 0x52 the ENS160 and 0x43 the ENS210.
    /// </summary>
    public class ENS160 : Chip
    {
        /// <summary>
        /// Written as the OPMODE byte by WriteConfig; LoadConfig parses these member names.
        /// </summary>
        public enum OperatingMode : byte
        {
            DeepSleep = 0x00,
            Idle = 0x01,
            Standard = 0x02,
            LowPower = 0x03
        }

        /// <summary>
        /// Filled from the low three bits of the AQI register, so raw values 6 and 7 would give
        /// unnamed enum values.
        /// </summary>
        public enum AirQualityIndex_UBA : byte
        {
            Unknown = 0,
            Excellent = 1,
            Good = 2,
            Moderate = 3,
            Poor = 4,
            Unhealthy = 5
        }

        public enum AirQualityIndex_WHO : byte
        {
            Unknown = 0,
            Excellent = 1,
            Good = 2,
            Moderate = 3,
            Poor = 4,
            Unhealthy = 5
        }

        /// <summary>
        /// The high byte selects the chip and the low byte the register on it, so 0x5220 is
        /// register 0x20 on the ENS160 and 0x4330 is register 0x30 on the ENS210.
        /// </summary>
        private static class Register
        {
            public const int BRIDGE_FW_VERSION = 0x0000;
            public const int BRIDGE_INFO_BLOCK = 0x0004;
            public const int BRIDGE_FW_CONTROL = 0x0020;
            public const int BRIDGE_FW_STATUS = 0x0021;
            public const int BRIDGE_FW_DATA = 0x0040;
            public const int PART_ID = 0x5200;
            public const int OPMODE = 0x5210;
            public const int TEMP_IN = 0x5213;
            public const int RH_IN = 0x5215;
            public const int DEVICE_STATUS = 0x5220;
            public const int DATA_AQI = 0x5221;
            public const int DATA_TVOC = 0x5222;
            public const int DATA_ECO2 = 0x5224;
            public const int GPR_READ = 0x5248;
            public const int ENS210_PART_ID = 0x4300;
            public const int ENS210_SENS_RUN = 0x4321;
            public const int ENS210_SENS_START = 0x4322;
            public const int ENS210_T_VAL = 0x4330;
            public const int ENS210_H_VAL = 0x4333;
        }

        /// <summary>
        /// Written to OPMODE to restart the sensor; used by Init with reset and by ResetBaseline.
        /// </summary>
        private const byte OPMODE_RESET = 0xF0;

        public ENS160(IOReadWrite device) : base(device)
        {
            // Backslashes and ampersands become underscores because Serial goes into the logger's
            // ids, e.g. "A\B&C" becomes "A_B_C"; RawSerial stays unchanged for matching devices.
            Serial = RawSerial.Replace('\\', '_').Replace('&', '_');
            // Made after Serial is set, because the logger's constructor builds its id from
            // Serial.
            Logger = new MeasurementLogger(this);
            Connect(nameof(AqiValue), nameof(AQI));
        }

        /// <summary>
        /// Checks the sensor's part id and reads the bridge's firmware version and whether an ENS210
        /// is on the bridge; reset restarts the sensor first.
        /// </summary>
        public void Init(bool failSilent = true, bool reset = false)
        {
            // Repeated calls return at once once Inited is set, and a device marked zombie is not
            // touched.
            if (Inited || IsZombie) return;
            if (reset) WriteRegister(Register.OPMODE, OPMODE_RESET);
            var partId = ReadRegister(Register.PART_ID, 2);
            // A null read counts as failure, as does any id other than 0x0160.
            if (partId == null || BitConverter.ToUInt16(partId, 0) != 0x0160)
            {
                // Returning here leaves Inited false, which DeviceManager checks before adding the
                // device.
                if (failSilent) return;
                throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Communication with the device failed. Is it an ENS160 device?");
            }
            var ens210 = ReadRegister(Register.ENS210_PART_ID, 2);
            // A missing or different ENS210 only leaves HasENS210 false; it does not fail Init.
            HasENS210 = ens210 != null && BitConverter.ToUInt16(ens210, 0) == 0x0210;
            ReadFirmwareVersion();
            Inited = true;
        }

        /// <summary>
        /// Writes the operating mode, and starts the ENS210 when its readings compensate the sensor.
        /// </summary>
        public void WriteConfig()
        {
            if (RHTCompensation_STANDARD && HasENS210)
            {
                WriteRegister(Register.ENS210_SENS_RUN, 0x03);
                WriteRegister(Register.ENS210_SENS_START, 0x03);
            }
            // WriteConfig runs on every StartMeasurement and after ResetBaseline, so changes to
            // OpMode or compensation take effect there.
            WriteRegister(Register.OPMODE, (byte)OpMode);
        }

        /// <summary>
        /// Reads a configuration file of key = value lines: OperatingMode and RHTCompensation_STANDARD.
        /// </summary>
        public void LoadConfig(string path)
        {
            // Lines without exactly one '=' are skipped, as are unknown keys: "OperatingMode =
            // LowPower" sets OpMode, while "a=b=c" splits into three parts and is ignored.
            // Enum.Parse and bool.Parse throw on bad values, leaving the lines before it applied.
            foreach (var line in File.ReadAllLines(path).Select(l => l.Split('=')).Where(l => l.Length == 2))
            {
                var value = line[1].Trim();
                switch (line[0].Trim())
                {
                    case "OperatingMode":
                        OpMode = (OperatingMode)Enum.Parse(typeof(OperatingMode), value);
                        break;
                    case "RHTCompensation_STANDARD":
                        RHTCompensation_STANDARD = bool.Parse(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Restarts the sensor, which drops its baselines, and restores the operating mode.
        /// </summary>
        public bool ResetBaseline()
        {
            WriteRegister(Register.OPMODE, OPMODE_RESET);
            // The part id read shows whether the sensor answers after restarting; WriteConfig runs
            // either way, so the mode is restored even when the result is false.
            var partId = ReadRegister(Register.PART_ID, 2);
            WriteConfig();
            return partId != null && BitConverter.ToUInt16(partId, 0) == 0x0160;
        }

        public InfoBlock ReadInfoBlock()
        {
            // The 16 bytes are read as eight 16-bit trims at offsets 0, 2, up to 14; a failed read
            // throws rather than returning null.
            var data = ReadRegister(Register.BRIDGE_INFO_BLOCK, 16);
            if (data == null) throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "The info block could not be read.");
            return new InfoBlock { Trims = Enumerable.Range(0, 8).Select(i => BitConverter.ToUInt16(data, 2 * i)).ToArray() };
        }

        public override int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccruacy = false)
        {
            // Configuration and logger are set up before the base class starts measuring.
            WriteConfig();
            Logger.Start();
            return base.StartMeasurement(updateInternal, targetInterval, highAccruacy);
        }

        public override void StopMeasurement()
        {
            // Stops in reverse order of StartMeasurement: measuring first, then the logger.
            base.StopMeasurement();
            Logger.Stop();
        }

        /// <summary>
        /// sync reports how long the register traffic took in milliseconds and stays 0 when the
        /// update is rejected.
        /// </summary>
        protected override bool InternalMeasurementUpdate(out double sync)
        {
            var t = DateTime.Now;
            sync = 0.0;
            if (HasENS210)
            {
                var temperature = ReadRegister(Register.ENS210_T_VAL, 3);
                var humidity = ReadRegister(Register.ENS210_H_VAL, 3);
                // Bit 0 of the third byte must be set in both ENS210 values; ANDing the two bytes
                // with 1 gives 1 only then, otherwise the old temperature and humidity stay.
                if (temperature != null && humidity != null && (temperature[2] & humidity[2] & 1) == 1)
                {
                    // Temperature is in 1/64 kelvin and humidity in 1/512 percent: a raw 18950
                    // gives 296.09 K, about 22.94 °C, and a raw 20480 gives 40 %.
                    TemperatureCelsius = BitConverter.ToUInt16(temperature, 0) / 64.0 - 273.15;
                    RelativeHumidity = BitConverter.ToUInt16(humidity, 0) / 512.0;
                    if (RHTCompensation_STANDARD)
                    {
                        // The values go back in the same units and are truncated to ushort, e.g.
                        // 22.94 °C becomes (22.94 + 273.15) * 64 = 18949.76, written as 18949.
                        WriteRegister(Register.TEMP_IN, BitConverter.GetBytes((ushort)((TemperatureCelsius + 273.15) * 64)));
                        WriteRegister(Register.RH_IN, BitConverter.GetBytes((ushort)(RelativeHumidity * 512)));
                    }
                }
            }

            // All five reads happen before any check, so one failed read or a clear new-data bit
            // discards the whole update and the properties keep their last values.
            var status = ReadRegister(Register.DEVICE_STATUS, 1);
            var aqi = ReadRegister(Register.DATA_AQI, 1);
            var tvoc = ReadRegister(Register.DATA_TVOC, 2);
            var eco2 = ReadRegister(Register.DATA_ECO2, 2);
            var raw = ReadRegister(Register.GPR_READ, 8);
            // Bit 1 of the status flags new data.
            if (status == null || aqi == null || tvoc == null || eco2 == null || raw == null || (status[0] & 0x02) == 0) return false;

            // Only the low three bits carry the index, so a raw 0x0B reads as 3 (Moderate).
            AQI = (AirQualityIndex_UBA)(aqi[0] & 0x07);
            TVOC = BitConverter.ToUInt16(tvoc, 0);
            ECO2 = BitConverter.ToUInt16(eco2, 0);
            // The raw resistances come as the exponent of 2 in 1/2048.
            RS1 = Math.Pow(2, BitConverter.ToUInt16(raw, 0) / 2048.0);
            // Example: a raw 40960 is 20 in units of 1/2048, giving 2^20 = 1048576 ohms.
            RS2 = Math.Pow(2, BitConverter.ToUInt16(raw, 2) / 2048.0);
            RS3 = Math.Pow(2, BitConverter.ToUInt16(raw, 4) / 2048.0);
            RS4 = Math.Pow(2, BitConverter.ToUInt16(raw, 6) / 2048.0);
            // Taken before notifying and logging, so sync covers only the reads and writes.
            sync = (DateTime.Now - t).TotalMilliseconds;
            // Subscribers are told first, then the logger is updated from the same property
            // values.
            InvokeNewData();
            Logger.Update();
            return true;
        }

        private void ReadFirmwareVersion()
        {
            var version = ReadRegister(Register.BRIDGE_FW_VERSION, 3);
            // The three bytes are joined with dots, so 1, 4, 0 gives "1.4.0"; on a failed read the
            // previous version stays.
            if (version != null) FirmwareVersion = $"{version[0]}.{version[1]}.{version[2]}";
        }

        #region Properties

        public MeasurementLogger Logger { get; private set; }

        private string _Serial = "";
        public string Serial
        {
            get { return _Serial; }
            private set { SetProperty(ref _Serial, value); }
        }

        private string _FirmwareVersion;
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            private set { SetProperty(ref _FirmwareVersion, value); }
        }

        private bool _HasENS210;
        public bool HasENS210
        {
            get { return _HasENS210; }
            private set { SetProperty(ref _HasENS210, value); }
        }

        private bool _RHTCompensation_STANDARD;
        public bool RHTCompensation_STANDARD
        {
            get { return _RHTCompensation_STANDARD; }
            set { SetProperty(ref _RHTCompensation_STANDARD, value); }
        }

        /// <summary>
        /// Standard is what WriteConfig writes until LoadConfig or a caller changes it.
        /// </summary>
        private OperatingMode _OpMode = OperatingMode.Standard;
        public OperatingMode OpMode
        {
            get { return _OpMode; }
            set { SetProperty(ref _OpMode, value); }
        }

        private AirQualityIndex_UBA _AQI;
        public AirQualityIndex_UBA AQI
        {
            get { return _AQI; }
            private set { SetProperty(ref _AQI, value); }
        }

        /// <summary>
        /// The AQI as a number, e.g. Moderate gives 3.0.
        /// </summary>
        public double AqiValue => (byte)AQI;

        private double _TVOC;
        public double TVOC
        {
            get { return _TVOC; }
            private set { SetProperty(ref _TVOC, value); }
        }

        private double _ECO2;
        public double ECO2
        {
            get { return _ECO2; }
            private set { SetProperty(ref _ECO2, value); }
        }

        private double _RS1;
        public double RS1
        {
            get { return _RS1; }
            private set { SetProperty(ref _RS1, value); }
        }

        private double _RS2;
        public double RS2
        {
            get { return _RS2; }
            private set { SetProperty(ref _RS2, value); }
        }

        private double _RS3;
        public double RS3
        {
            get { return _RS3; }
            private set { SetProperty(ref _RS3, value); }
        }

        private double _RS4;
        public double RS4
        {
            get { return _RS4; }
            private set { SetProperty(ref _RS4, value); }
        }

        /// <summary>
        /// NaN until a valid ENS210 reading arrives, so devices without an ENS210 keep NaN for
        /// temperature and humidity.
        /// </summary>
        private double _TemperatureCelsius = double.NaN;
        public double TemperatureCelsius
        {
            get { return _TemperatureCelsius; }
            private set { SetProperty(ref _TemperatureCelsius, value); }
        }

        private double _RelativeHumidity = double.NaN;
        public double RelativeHumidity
        {
            get { return _RelativeHumidity; }
            private set { SetProperty(ref _RelativeHumidity, value); }
        }

        #endregion

        /// <summary>
        /// Writes a firmware image to the bridge in blocks and reports its progress; the bridge
        /// checks the image by its length and sum, takes it, and then reports the version that the
        /// image's first three bytes give.
        /// </summary>
        public class DownloadFirmwareTask : BindableBase
        {
            /// <summary>
            /// Each block written carries up to 64 image bytes after a two-byte offset.
            /// </summary>
            private const int BlockSize = 64;

            private readonly ENS160 device;
            private readonly string path;

            public DownloadFirmwareTask(ENS160 device, string path)
            {
                this.device = device;
                this.path = path;
            }

            private double _Progress;
            public double Progress
            {
                get { return _Progress; }
                private set { SetProperty(ref _Progress, value); }
            }

            private bool _IsRunning;
            public bool IsRunning
            {
                get { return _IsRunning; }
                private set { SetProperty(ref _IsRunning, value); }
            }

            public Task<bool> Start()
            {
                // Set on the caller's thread before the task runs, so bindings see it at once; the
                // finally clears it even when reading the file or writing throws.
                IsRunning = true;
                return Task.Run(() =>
                {
                    try
                    {
                        return Download(File.ReadAllBytes(path));
                    }
                    finally
                    {
                        IsRunning = false;
                    }
                });
            }

            private bool Download(byte[] image)
            {
                device.WriteRegister(Register.BRIDGE_FW_CONTROL, 0x01);
                for (int offset = 0; offset < image.Length; offset += BlockSize)
                {
                    // Layout is the offset's low byte, its high byte, then the data: a 150-byte
                    // image gives blocks at offsets 0, 64 and 128, the last with 22 data bytes, 24
                    // bytes in all.
                    var block = new byte[2 + Math.Min(BlockSize, image.Length - offset)];
                    block[0] = (byte)offset;
                    block[1] = (byte)(offset >> 8);
                    Array.Copy(image, offset, block, 2, block.Length - 2);
                    device.WriteRegister(Register.BRIDGE_FW_DATA, block);
                    // Progress counts the data bytes sent, so for 150 bytes it goes 42.67, 85.33,
                    // then 100.
                    Progress = 100.0 * (offset + block.Length - 2) / image.Length;
                }
                // The byte sum is cut to 16 bits, e.g. a total of 70000 becomes 70000 - 65536 =
                // 4464; the length is sent the same way as two bytes.
                ushort sum = (ushort)image.Sum(b => b);
                device.WriteRegister(Register.BRIDGE_FW_CONTROL, 0x02, (byte)image.Length, (byte)(image.Length >> 8), (byte)sum, (byte)(sum >> 8));
                // Success means a status byte of 0x02; the version is read again either way, so
                // FirmwareVersion shows what the bridge now reports.
                var status = device.ReadRegister(Register.BRIDGE_FW_STATUS, 1);
                device.ReadFirmwareVersion();
                return status != null && status[0] == 0x02;
            }
        }
    }

    public sealed class DeviceManager : DeviceManager<ENS160>
    {
        /// <summary>
        /// One manager per process, created on first access.
        /// </summary>
        private static readonly Lazy<DeviceManager> _SharedInstance = new Lazy<DeviceManager>(() => new DeviceManager());
        public static DeviceManager SharedInstance => _SharedInstance.Value;

        /// <summary>
        /// Only devices with this one USB id pair are enumerated.
        /// </summary>
        private static readonly UsbId[] UsbId_ValidDevices = { new UsbId(0x2A8A, 0x0160) };

        protected override void AddNewDevices()
        {
            foreach (var device in UsbSerial.Enumerate(UsbId_ValidDevices))
            {
                var serialNumber = device.ReadSerialNumber();
                // Devices are matched by raw serial, so a re-plugged sensor reuses its ENS160
                // object, revived on the new link if it was a zombie.
                var known = Devices.FirstOrDefault(d => d.RawSerial.Equals(serialNumber));
                if (known != null)
                {
                    if (known.IsZombie) known.Revive(device);
                }
                else if (device.Init(115200, Parity.None, 8, StopBits.One, 1500, 64, 64))
                {
                    var ens = new ENS160(device);
                    // With failSilent the wrong part id just leaves Inited false, so other devices
                    // on the same USB id are not added.
                    ens.Init(true);
                    if (ens.Inited) Devices.Add(ens);
                }
            }
        }

        protected override List<ENS160> FindMissingDevices(List<ENS160> activeDevices)
        {
            // Each device still enumerated is removed from the list, leaving only those no longer
            // present; the list passed in is changed and returned.
            foreach (var device in UsbSerial.Enumerate(UsbId_ValidDevices))
            {
                activeDevices.RemoveAll(d => d.RawSerial.Equals(device.ReadSerialNumber()));
            }
            return activeDevices;
        }
    }
}
