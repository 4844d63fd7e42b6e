/*
 * Reads a humidity and temperature sensor over USB serial and exposes its readings as bindable
 * properties. The nested DeviceManager enumerates matching USB ports and creates an Ens21x for
 * each new one. It keeps a device only if Init matches its part id. Init must succeed before
 * measuring: it sets ChipType, replaces the port-derived Serial with the chip's unique id and
 * refreshes the logger's uuid. StartMeasurement opens the CSV logger and then calls the base Chip.
 * Each InternalMeasurementUpdate reads both value registers, converts the raw counts, raises
 * change notifications and appends a log row. The Celsius, Fahrenheit, absolute humidity and dew
 * point values are computed on every read from the stored Kelvin and relative humidity.
 */
using TelviTia.min.Data;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace TelneVia.Devices.Ens21x
{
    /// <summary>
    /// ENS21x relative humidity and temperature sensor. Temperature comes in 1/64 K, humidity in
    /// 1/512 %RH, each with a valid flag; the sensor measures continuously while ACTIVE.
    /// </summary>
    public class Ens21x : Chip
    {
        #region Singelton handling

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode creates a single DeviceManager, on the
        /// first read of SharedDeviceManager.
        /// </summary>
        private static readonly Lazy<DeviceManager> _SharedDeviceManager = new Lazy<DeviceManager>(() => new DeviceManager());
        public static DeviceManager SharedDeviceManager => _SharedDeviceManager.Value;

        #endregion

        public enum OperatingMode
        {
            IDLE,
            ACTIVE
        }

        private static class Register
        {
            public const int PART_ID = 0x00;
            public const int UID = 0x04;
            public const int SENS_RUN = 0x21;
            public const int SENS_START = 0x22;
            public const int SENS_STOP = 0x23;
            public const int T_VAL = 0x30;
            public const int H_VAL = 0x33;
        }

        /// <summary>
        /// Keys are the 16-bit value read from PART_ID by BitConverter, which uses host byte order;
        /// on a little-endian host the bytes 0x11, 0x02 give 0x0211 and map to ENS211. Any value
        /// not listed makes Init fail.
        /// </summary>
        private static readonly Dictionary<ushort, ChipTypeIdentifier> partIds = new Dictionary<ushort, ChipTypeIdentifier>
        {
            { 0x0210, ChipTypeIdentifier.ENS210 },
            { 0x0211, ChipTypeIdentifier.ENS211 },
            { 0x0212, ChipTypeIdentifier.ENS212 },
            { 0x0213, ChipTypeIdentifier.ENS213A },
            { 0x0215, ChipTypeIdentifier.ENS215 },
        };

        public Ens21x(IOReadWrite device) : base(device)
        {
            // Serial is set before the logger is created, because the logger's constructor builds
            // its first uuid from device.Serial. This provisional serial stays until Init replaces
            // it.
            Serial = RawSerial.Replace('\\', '_').Replace('&', '_');
            Logger = new MeasurementLogger(this);

            // Connect pairs each derived temperature name with TemperatureKelvin, the stored value
            // both are computed from.
            Connect(nameof(TemperatureCelsius), nameof(TemperatureKelvin));
            Connect(nameof(TemperatureFahrenheit), nameof(TemperatureKelvin));
        }

        /// <summary>
        /// Identifies the chip by its part id and reads its unique id; a device that does not
        /// answer throws unless failSilent is set.
        /// </summary>
        public void Init(bool failSilent = true)
        {
            // Repeated calls are no-ops once identified, and a zombie device is never probed.
            if (Inited || IsZombie) return;
            var partId = ReadRegister(Register.PART_ID, 2);
            var uid = ReadRegister(Register.UID, 8);
            // A null read of either register counts as a failed exchange. A failure leaves Inited
            // false, which is what AddNewDevices checks before keeping a device.
            if (partId == null || uid == null || !partIds.TryGetValue(BitConverter.ToUInt16(partId, 0), out var chipType))
            {
                if (failSilent) return;
                throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Communication with the device failed. Is it an ENS21x device?");
            }
            ChipType = chipType;
            // The 8 UID bytes become 16 upper-case hex digits, e.g. value 0x1A gives
            // "000000000000001A".
            Serial = BitConverter.ToUInt64(uid, 0).ToString("X16");
            Logger.UpdateUuid();
            Inited = true;
        }

        public void SetOperatingMode(OperatingMode mode)
        {
            // Mode is stored first because WriteConfig decides from Mode, not from its argument.
            Mode = mode;
            WriteConfig();
        }

        /// <summary>
        /// Writes the operating mode: ACTIVE runs temperature and humidity continuously, IDLE stops both.
        /// </summary>
        public void WriteConfig()
        {
            if (Mode == OperatingMode.ACTIVE)
            {
                // On start, SENS_RUN is written before SENS_START; on stop, SENS_STOP is written
                // before SENS_RUN is cleared.
                WriteRegister(Register.SENS_RUN, 0x03);
                WriteRegister(Register.SENS_START, 0x03);
            }
            else
            {
                WriteRegister(Register.SENS_STOP, 0x03);
                WriteRegister(Register.SENS_RUN, 0x00);
            }
        }

        public override int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccruacy = false)
        {
            // The logger starts before the base measurement begins; StopMeasurement stops it only
            // after the base has stopped.
            Logger.Start();
            return base.StartMeasurement(updateInternal, targetInterval, highAccruacy);
        }

        public override void StopMeasurement()
        {
            base.StopMeasurement();
            Logger.Stop();
        }

        /// <summary>
        /// Returns false, leaving every property unchanged and sync at 0, when either read fails or
        /// either valid bit is clear. On success, sync holds the milliseconds spent reading,
        /// converting and notifying.
        /// </summary>
        protected override bool InternalMeasurementUpdate(out double sync)
        {
            var t = DateTime.Now;
            sync = 0.0;
            var temperature = ReadRegister(Register.T_VAL, 3);
            var humidity = ReadRegister(Register.H_VAL, 3);
            // Bit 0 of the third byte flags a valid value.
            if (temperature == null || humidity == null || (temperature[2] & 1) == 0 || (humidity[2] & 1) == 0) return false;

            // Only the first two bytes of each reading are used. Raw temperature 19200 gives 300.0
            // K (26.85 °C), and raw humidity 25600 gives 50.0 %RH.
            TemperatureKelvin = BitConverter.ToUInt16(temperature, 0) / 64.0;
            RelativeHumidity = BitConverter.ToUInt16(humidity, 0) / 512.0;
            // Both derive from temperature and humidity: announced once, when both are new.
            OnPropertyChanged(nameof(AbsoluteHumidity));
            OnPropertyChanged(nameof(DewPoint));
            // Measured before InvokeNewData and Logger.Update, so their time is not counted in
            // sync.
            sync = (DateTime.Now - t).TotalMilliseconds;
            InvokeNewData();
            Logger.Update();
            return true;
        }

        #region Properties

        public MeasurementLogger Logger { get; private set; }

        private string _Serial = "";
        public string Serial
        {
            get { return _Serial; }
            private set { SetProperty(ref _Serial, value); }
        }

        private ChipTypeIdentifier _ChipType = ChipTypeIdentifier.Undefined;
        public ChipTypeIdentifier ChipType
        {
            get { return _ChipType; }
            private set { SetProperty(ref _ChipType, value); }
        }

        private OperatingMode _Mode = OperatingMode.IDLE;
        public OperatingMode Mode
        {
            get { return _Mode; }
            private set { SetProperty(ref _Mode, value); }
        }

        private double _TemperatureKelvin;
        public double TemperatureKelvin
        {
            get { return _TemperatureKelvin; }
            private set { SetProperty(ref _TemperatureKelvin, value); }
        }

        private double _RelativeHumidity;
        public double RelativeHumidity
        {
            get { return _RelativeHumidity; }
            private set { SetProperty(ref _RelativeHumidity, value); }
        }

        #endregion

        #region Derived Values

        public double TemperatureCelsius => TemperatureKelvin - 273.15;

        public double TemperatureFahrenheit => TemperatureCelsius * 9 / 5 + 32;

        public double AbsoluteHumidity
        {
            get
            {
                var t = TemperatureCelsius;
                // Saturation vapour pressure in hPa, times relative humidity in percent, times
                // 2.1674 over absolute temperature, gives g/m³. At 25 °C and 50 %RH:
                // 6.112·exp(1.6453) ≈ 31.67, then ·2.1674·50/298.15 ≈ 11.51 g/m³.
                return 6.112 * Math.Exp(17.67 * t / (t + 243.5)) * 2.1674 * RelativeHumidity / (273.15 + t);
            }
        }

        public double DewPoint
        {
            get
            {
                var t = TemperatureCelsius;
                var tmin = 273.15 + t;
                var tr = 373.15 / tmin;
                // mr is log10 of the saturation vapour pressure in hPa, expressed against the
                // 373.15 K and 1013.246 hPa reference point; at 25 °C it is about 1.50 (about 31.7
                // hPa).
                var mr = -7.90298 * (tr - 1) + 5.02808 * Math.Log10(tr) - 1.3816e-7 * (Math.Pow(10, 11.344 * (1 - 1 / tr)) - 1) + 0.0081328 * (Math.Pow(10, -3.49149 * (tr - 1)) - 1) + Math.Log10(1013.246);

                // 10^(mr−3)·RH is the vapour pressure in kPa with RH in percent; dividing by
                // 0.61078 and taking ln gives tmle. At 25 °C and 50 %RH: 1.58/0.61078 → tmle ≈
                // 0.953, so the dew point is 241.88·0.953/(17.558−0.953) ≈ 13.9 °C.
                var tmle = Math.Log(Math.Pow(10, mr - 3) * RelativeHumidity / 0.61078);
                return 241.88 * tmle / (17.558 - tmle);
            }
        }

        #endregion

        public sealed class DeviceManager : DeviceManager<Ens21x>
        {
            private static readonly UsbId[] UsbId_ValidDevices = { new UsbId(0x2A8A, 0x0210) };

            /// <summary>
            /// For each matching port: a device already known by its raw serial is revived if it is
            /// a zombie and otherwise left alone. An unknown port is opened at 115200 baud, 8N1,
            /// and is added only if a silent Init identifies it, so a foreign device is dropped
            /// rather than throwing.
            /// </summary>
            protected override void AddNewDevices()
            {
                foreach (var device in UsbSerial.Enumerate(UsbId_ValidDevices))
                {
                    var serialNumber = device.ReadSerialNumber();
                    var known = Devices.FirstOrDefault(d => d.RawSerial.Equals(serialNumber));
                    if (known != null)
                    {
                        if (known.IsZombie) known.Revive(device);
                    }
                    else if (device.Init(115200, Parity.None, 8, StopBits.One, 1500, 64, 64))
                    {
                        var ens = new Ens21x(device);
                        ens.Init(true);
                        if (ens.Inited) Devices.Add(ens);
                    }
                }
            }

            /// <summary>
            /// Removes from the given list every device whose raw serial is still enumerated. It
            /// changes the caller's list and returns it, so what remains are the devices no longer
            /// present.
            /// </summary>
            protected override List<Ens21x> FindMissingDevices(List<Ens21x> activeDevices)
            {
                foreach (var device in UsbSerial.Enumerate(UsbId_ValidDevices))
                {
                    activeDevices.RemoveAll(d => d.RawSerial.Equals(device.ReadSerialNumber()));
                }
                return activeDevices;
            }
        }
    }
}
