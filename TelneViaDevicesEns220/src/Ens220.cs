/*
 * Reads a barometric pressure and temperature sensor over USB serial, optionally paired with a
 * second unit, the CoDevice. Paired yields this device and a live co-device, so configuration,
 * start and stop register writes reach both. All of these use this device's Settings. A
 * measurement update reads this device's values and the co-device's, then raises notifications for
 * the co-device mirrors and HeightDifference. HeightDifference combines both pressures with this
 * device's temperature. The nested DeviceManager discovers devices the same way as the humidity
 * sensor's manager, but Init accepts only part id 0x0320.
 */
using TelviTia.min.Data;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace TelneVia.Devices.Ens220
{
    /// <summary>
    /// ENS220 pressure and temperature sensor. Pressure comes in 1/64 Pa, temperature in 1/128 K.
    /// A second ENS220, the co-device, can be paired with it: its readings come along with each
    /// measurement, and the two pressures give the height difference between the sensors.
    /// </summary>
    public class Ens220 : Chip
    {
        #region Singelton handling

        private static readonly Lazy<DeviceManager> _SharedDeviceManager = new Lazy<DeviceManager>(() => new DeviceManager());
        public static DeviceManager SharedDeviceManager => _SharedDeviceManager.Value;

        #endregion

        /// <summary>
        /// The numeric value is written into MEAS_CFG bits 0–1. StartMeasurement also uses it as an
        /// exponent: Trep_n scales 4.1 ms by 2^n.
        /// </summary>
        public enum PressureConversionTime : byte
        {
            Trep_0 = 0,
            Trep_1 = 1,
            Trep_2 = 2
        }

        public enum PressureTemperatureRatio : byte
        {
            R_0 = 0,
            R_3 = 3,
            R_6 = 6
        }

        /// <summary>
        /// Written into OVS_CFG. When used for pressure, StartMeasurement treats O_n as 2^n
        /// samples.
        /// </summary>
        public enum Oversampling : byte
        {
            O_0 = 0,
            O_2 = 2,
            O_3 = 3,
            O_5 = 5,
            O_7 = 7
        }

        public enum PressureDataPath : byte
        {
            PressureProcess = 0,
            MovingAverage = 1
        }

        public enum MovingAverageSamples : byte
        {
            No = 0,
            N_10 = 10
        }

        /// <summary>
        /// Changing these properties writes nothing to the sensor; WriteConfig must be called
        /// afterwards. SetData copies all six values through the setters, so each change is
        /// announced.
        /// </summary>
        public class MeasurementSettings : BindableBase
        {
            private PressureConversionTime _PressureConversionTime;
            public PressureConversionTime PressureConversionTime
            {
                get { return _PressureConversionTime; }
                set { SetProperty(ref _PressureConversionTime, value); }
            }

            private PressureTemperatureRatio _PressureTemperatureRatio;
            public PressureTemperatureRatio PressureTemperatureRatio
            {
                get { return _PressureTemperatureRatio; }
                set { SetProperty(ref _PressureTemperatureRatio, value); }
            }

            private Oversampling _OversamplingOfPressure;
            public Oversampling OversamplingOfPressure
            {
                get { return _OversamplingOfPressure; }
                set { SetProperty(ref _OversamplingOfPressure, value); }
            }

            private Oversampling _OversamplingOfTemperature;
            public Oversampling OversamplingOfTemperature
            {
                get { return _OversamplingOfTemperature; }
                set { SetProperty(ref _OversamplingOfTemperature, value); }
            }

            private PressureDataPath _PressureDataPath;
            public PressureDataPath PressureDataPath
            {
                get { return _PressureDataPath; }
                set { SetProperty(ref _PressureDataPath, value); }
            }

            private MovingAverageSamples _MovingAverageSamples;
            public MovingAverageSamples MovingAverageSamples
            {
                get { return _MovingAverageSamples; }
                set { SetProperty(ref _MovingAverageSamples, value); }
            }

            public void SetData(MeasurementSettings settings)
            {
                PressureConversionTime = settings.PressureConversionTime;
                PressureTemperatureRatio = settings.PressureTemperatureRatio;
                OversamplingOfPressure = settings.OversamplingOfPressure;
                OversamplingOfTemperature = settings.OversamplingOfTemperature;
                PressureDataPath = settings.PressureDataPath;
                MovingAverageSamples = settings.MovingAverageSamples;
            }
        }

        private static class Register
        {
            public const int PART_ID = 0x00;
            public const int UID = 0x02;
            public const int MODE_CFG = 0x06;
            public const int MEAS_CFG = 0x07;
            public const int OVS_CFG = 0x09;
            public const int MAVG_CFG = 0x0A;
            public const int DATA_PATH = 0x0B;
            public const int PRESS_OUT = 0x17;
            public const int TEMP_OUT = 0x1A;
        }

        /// <summary>
        /// Accumulated only by CalibrateHeight; it starts at 0 and is subtracted in
        /// HeightDifference.
        /// </summary>
        private double heightOffset;

        public Ens220(IOReadWrite device) : base(device)
        {
            // Set before creating the logger, because the logger's constructor reads device.Serial
            // for its first uuid.
            Serial = RawSerial.Replace('\\', '_').Replace('&', '_');
            Logger = new MeasurementLogger(this);

            Connect(nameof(TemperatureFahrenheit), nameof(TemperatureCelsius));
        }

        public void Init(bool failSilent = true)
        {
            if (Inited || IsZombie) return;
            var partId = ReadRegister(Register.PART_ID, 2);
            var uid = ReadRegister(Register.UID, 4);
            // Only part id 0x0320 is accepted. The 4-byte UID then becomes an 8-digit hex serial,
            // e.g. value 0x1A gives "0000001A".
            if (partId == null || uid == null || BitConverter.ToUInt16(partId, 0) != 0x0320)
            {
                if (failSilent) return;
                throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Communication with the device failed. Is it an ENS220 device?");
            }
            ChipType = ChipTypeIdentifier.ENS220;
            Serial = BitConverter.ToUInt32(uid, 0).ToString("X8");
            Logger.UpdateUuid();
            Inited = true;
        }

        /// <summary>
        /// Writes the measurement settings to the device and to its co-device.
        /// </summary>
        public void WriteConfig()
        {
            foreach (var ens in Paired())
            {
                // The shift binds tighter than the OR. Trep_2 with R_3 gives 2 | 3<<2 = 0x0E, and
                // on the next line pressure O_5 with temperature O_3 gives 5 | 3<<3 = 0x1D.
                // MAVG_CFG then receives 0 or 10.
                ens.WriteRegister(Register.MEAS_CFG, (byte)((int)Settings.PressureConversionTime | (int)Settings.PressureTemperatureRatio << 2));
                ens.WriteRegister(Register.OVS_CFG, (byte)((int)Settings.OversamplingOfPressure | (int)Settings.OversamplingOfTemperature << 3));
                ens.WriteRegister(Register.MAVG_CFG, (byte)Settings.MovingAverageSamples);
                ens.WriteRegister(Register.DATA_PATH, (byte)Settings.PressureDataPath);
            }
        }

        /// <summary>
        /// Takes the present height difference as zero.
        /// </summary>
        public void CalibrateHeight()
        {
            // Both devices must read successfully, or nothing changes; the co-device is not read
            // if this device's read fails. The new offset is old + (raw − old) = raw, so
            // HeightDifference is 0 for these readings.
            if (ReadValues() && CoDevice != null && CoDevice.ReadValues())
            {
                heightOffset += HeightDifference;
                OnPropertyChanged(nameof(HeightDifference));
            }
        }

        public override int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccruacy = false)
        {
            // Both devices get 0x01 before the logger and the base start. StopMeasurement writes
            // 0x00 to both only after the base and the logger have stopped.
            foreach (var ens in Paired()) ens.WriteRegister(Register.MODE_CFG, 0x01);
            Logger.Start();
            // Without a target interval the sensor has new data after each pressure measurement:
            // 4.1, 8.2 or 16.4 ms conversion time, times 2^n samples.
            if (targetInterval <= 0)
            {
                // Trep_1 with O_3 gives 4.1·2·8 = 65.6, rounded up to 66 ms; Trep_0 with O_0 gives
                // 4.1, rounded up to 5 ms.
                targetInterval = (int)Math.Ceiling(4.1 * (1 << (int)Settings.PressureConversionTime) * (1 << (int)Settings.OversamplingOfPressure));
            }
            return base.StartMeasurement(updateInternal, targetInterval, highAccruacy);
        }

        public override void StopMeasurement()
        {
            base.StopMeasurement();
            Logger.Stop();
            foreach (var ens in Paired()) ens.WriteRegister(Register.MODE_CFG, 0x00);
        }

        protected override bool InternalMeasurementUpdate(out double sync)
        {
            var t = DateTime.Now;
            sync = 0.0;
            // Only this device's read decides success. A failed co-device read is ignored and
            // leaves its previous values, NaN before the first success, in the mirrored
            // properties.
            if (!ReadValues()) return false;
            if (CoDevice != null && !CoDevice.IsZombie) CoDevice.ReadValues();
            OnPropertyChanged(nameof(PressureHectoPascal2));
            OnPropertyChanged(nameof(TemperatureCelsius2));
            OnPropertyChanged(nameof(TemperatureFahrenheit2));
            OnPropertyChanged(nameof(HeightDifference));
            sync = (DateTime.Now - t).TotalMilliseconds;
            InvokeNewData();
            Logger.Update();
            return true;
        }

        private bool ReadValues()
        {
            var pressure = ReadRegister(Register.PRESS_OUT, 3);
            var temperature = ReadRegister(Register.TEMP_OUT, 2);
            if (pressure == null || temperature == null) return false;
            // The three bytes form a 24-bit little-endian count in 1/64 Pa. For example, 0x40,
            // 0xF3, 0x62 give 6484800 → 101325 Pa → 1013.25 hPa.
            PressureHectoPascal = (pressure[0] | pressure[1] << 8 | pressure[2] << 16) / 64.0 / 100.0;
            // Raw 38400 gives 300 K, stored as 26.85 °C. Unlike the humidity sensor, this class
            // stores Celsius.
            TemperatureCelsius = BitConverter.ToUInt16(temperature, 0) / 128.0 - 273.15;
            return true;
        }

        /// <summary>
        /// Evaluated lazily, so CoDevice and its zombie state are checked when the loop reaches the
        /// second element.
        /// </summary>
        private IEnumerable<Ens220> Paired()
        {
            yield return this;
            if (CoDevice != null && !CoDevice.IsZombie) yield return CoDevice;
        }

        #region Properties

        public MeasurementLogger Logger { get; private set; }

        public MeasurementSettings Settings { get; } = new MeasurementSettings();

        private string _Serial = "";
        public string Serial
        {
            get { return _Serial; }
            private set { SetProperty(ref _Serial, value); }
        }

        private ChipTypeIdentifier _ChipType = ChipTypeIdentifier.None;
        public ChipTypeIdentifier ChipType
        {
            get { return _ChipType; }
            private set { SetProperty(ref _ChipType, value); }
        }

        /// <summary>
        /// Pairing is one-way: setting A.CoDevice leaves the co-device's own CoDevice unchanged.
        /// Only its register writes and reads are driven from this device.
        /// </summary>
        private Ens220 _CoDevice;
        public Ens220 CoDevice
        {
            get { return _CoDevice; }
            set { SetProperty(ref _CoDevice, value); }
        }

        /// <summary>
        /// NaN until the first successful read, so the derived values and HeightDifference are NaN
        /// before then.
        /// </summary>
        private double _PressureHectoPascal = double.NaN;
        public double PressureHectoPascal
        {
            get { return _PressureHectoPascal; }
            private set { SetProperty(ref _PressureHectoPascal, value); }
        }

        private double _TemperatureCelsius = double.NaN;
        public double TemperatureCelsius
        {
            get { return _TemperatureCelsius; }
            private set { SetProperty(ref _TemperatureCelsius, value); }
        }

        #endregion

        #region Derived Values

        public double TemperatureFahrenheit => TemperatureCelsius * 9 / 5 + 32;

        /// <summary>
        /// NaN without a co-device, which also makes HeightDifference NaN.
        /// </summary>
        public double PressureHectoPascal2 => CoDevice?.PressureHectoPascal ?? double.NaN;

        public double TemperatureCelsius2 => CoDevice?.TemperatureCelsius ?? double.NaN;

        public double TemperatureFahrenheit2 => CoDevice?.TemperatureFahrenheit ?? double.NaN;

        /// <summary>
        /// Height of the co-device above this device in m, from the barometric height formula, less
        /// the offset of the last calibration.
        /// </summary>
        public double HeightDifference => 29.27 * (TemperatureCelsius + 273.15) * Math.Log(PressureHectoPascal / PressureHectoPascal2) - heightOffset;

        #endregion

        public sealed class DeviceManager : DeviceManager<Ens220>
        {
            private static readonly UsbId[] UsbId_ValidDevices = { new UsbId(0x2A8A, 0x0220) };

            /// <summary>
            /// Same flow as the humidity sensor's manager: revive known zombies by raw serial, open
            /// unknown ports at 115200 8N1, and keep them only if Init identifies them.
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
                        var ens = new Ens220(device);
                        ens.Init(true);
                        if (ens.Inited) Devices.Add(ens);
                    }
                }
            }

            /// <summary>
            /// Mutates and returns the caller's list; devices whose raw serial is still enumerated
            /// are removed, leaving the missing ones.
            /// </summary>
            protected override List<Ens220> FindMissingDevices(List<Ens220> activeDevices)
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
