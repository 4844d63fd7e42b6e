/*
 * Drives an APC1 sensor over a serial stream. It resets and identifies the device, switches its
 * operating and measurement modes, and decodes measurement frames into properties. Every exchange
 * goes through Write, Read and Invoke at address 0 under deviceSemaphore, and a zombie device is
 * skipped, so reads give null. Reset forces standard mode, then reads a version frame for the
 * unique ID, with a passive measurement frame as fallback; Init runs Reset once. StartMeasurement
 * saves the operating mode and forces standard mode before the base cycle starts calling
 * InternalMeasurementUpdate, and StopMeasurement restores the saved mode.
 */
using TelviTia.min.Data;
using System;

namespace TelneVia.Devices.Apc1
{
    public partial class Apc1 : Chip
    {
        /// <summary>
        /// Saved by StartMeasurement and restored by StopMeasurement; STANDARD until the first
        /// start.
        /// </summary>
        private OperatingMode opModeBeforeMeasurement = OperatingMode.STANDARD;

        public Apc1(IOReadWrite device) : base(device)
        {
            Inited = false;            
            // The base constructor already read RawSerial. This second read gives a display serial
            // with backslashes and ampersands turned into underscores, so "A\B&C" becomes "A_B_C".
            // A null device gets "DUMMY".
            var serial = device != null ? device.ReadSerialNumber() : "DUMMY";
            serial = serial.Replace('\\', '_');
            serial = serial.Replace('&', '_');
            Serial = serial;
            Logger = new MeasurementLogger(this);

            // Each name is paired with the measured properties its getter reads: AbsoluteHumidity
            // and DewPoint read T_comp and RH_comp through the obsolete wrappers, and AqiValue
            // reads AQI.
            Connect("TemperatureCelsius", "T_comp");
            Connect("RelativeHumidity", "RH_comp");
            Connect("AbsoluteHumidity", "T_comp", "RH_comp");
            Connect("DewPoint", "T_comp", "RH_comp");
            Connect("AqiValue", "AQI");
        }

        public void Init(bool failSilent=true)
        {
            // With failSilent, a zombie or already inited device is left alone; otherwise each
            // case throws a COMMUNICATION ENSException.
            if (IsZombie)
            {
                if (failSilent) return;
                throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Devices in zombie state can not be inited.");
            }
            else if (Inited)
            {
                if (failSilent) return; 
                throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "The device was already inited.");
            }
            Reset(failSilent);                     
            // Set once Reset returns, whether or not a silent Reset reached the device, because a
            // silent Reset swallows its failures.
            Inited = true;            
        }

        public void Reset(bool failSilent = true)
        {
            // Clears the link before the forced wake. If the wake reply does not validate, one
            // more clear and forced wake are sent, and the result of that retry is not checked.
            Clear();
            if (!SetOperatingMode(OperatingMode.STANDARD, true))
            {
                Clear();
                SetOperatingMode(OperatingMode.STANDARD, true);
            }

            try
            {
                // A version frame whose checksum holds gives the 64-bit unique ID and a 16-bit
                // firmware version, both read high byte first at their offsets.
                var result = Invoke(Command.ReadSensorVersion, CommandResponse.SensorVersionLength);
                if (ValidateChecksum(result))
                {                    
                    UniqueDeviceId = result.ToUInt64(SensorVersionResultAddress.UID);
                    FirmwareVersion = result.ToUInt16(SensorVersionResultAddress.FirmwareVersion).ToString();
                    // IODeviceSerial keeps the link's own serial, apart from Serial.
                    IODeviceSerial = device.ReadSerialNumber();
                    // Serial becomes the ID in upper-case hex, so 0x1A2B gives "1A2B"; this
                    // replaces the display serial set in the constructor.
                    SensorSerial = UniqueDeviceId.ToString("X");
                    Serial = SensorSerial;
                    Logger.UpdateUuid();
                }
                else
                {
                    // Fallback when the version frame fails. A valid passive measurement frame
                    // gives a one-byte firmware version and the error code, and the device is then
                    // put into idle and passive measurement mode.
                    result = Invoke(Command.PassiveMeasurement, CommandResponse.MeasurementLength);
                    if (ValidateMeasurement(result))
                    {
                        FirmwareVersion = result[MeasurementResultAddress.FirmwareVersion].ToString();
                        Error = (ErrorCode)result[MeasurementResultAddress.ErrorCode];
                        // Not forced, so nothing is sent when OpMode is already IDLE. The passive
                        // mode after it is forced and is recorded even if its reply does not
                        // validate.
                        SetOperatingMode(OperatingMode.IDLE, false);
                        SetMeasurementMode(MeasurementMode.PASSIVE, true);
                    }
                    else if (!failSilent)
                    {
                        // Thrown inside the try, so the catch below replaces it with a new
                        // ENSException that has the same message.
                        throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Communication with the device failed. Is it an APC1 device?");
                    }
                }
            }
            catch (Exception)
            {
                // With failSilent, any failure, including exceptions from the device, is dropped.
                if (!failSilent)
                {
                    throw new ENSException(ENSException.ErrorCode.COMMUNICATION, "Communication with the device failed. Is it an APC1 device?");
                }
            }
        }

        #region Helper

        /// <summary>
        /// Turns a number or an enum into bytes, high byte first. 0x01020304u gives {1,2,3,4},
        /// (short)-2 gives {0xFF,0xFE}, and a byte gives one byte. Other types, and enums based on
        /// anything but uint, ushort or byte, give null.
        /// </summary>
        public static byte[] ToByteParam(object o)
        {
            byte[] array = null;
            if (o is uint) {
                array = BitConverter.GetBytes((uint)o);
                // BitConverter writes in machine order, so on little-endian machines the array is
                // reversed to put the high byte first.
                if (BitConverter.IsLittleEndian) Array.Reverse(array);
            }
            else if (o is int) {
                array = BitConverter.GetBytes((int)o);
                if (BitConverter.IsLittleEndian) Array.Reverse(array);
            }            
            else if (o is ushort) {
                array = BitConverter.GetBytes((ushort)o);
                if (BitConverter.IsLittleEndian) Array.Reverse(array);
            }
            else if (o is short) {
                array = BitConverter.GetBytes((short)o);
                if (BitConverter.IsLittleEndian) Array.Reverse(array);
            }
            else if (o is byte){
                array = new byte[] { ((byte)o) };
            }
            else if (o is Enum)
            {
                var t = Type.GetTypeCode(Enum.GetUnderlyingType(o.GetType()));
                if (t == TypeCode.UInt32)
                {
                    // An enum may be unboxed to its underlying type, so this cast reads the raw
                    // value.
                    array = BitConverter.GetBytes((uint)o);
                    if (BitConverter.IsLittleEndian) Array.Reverse(array);
                }
                else if (t == TypeCode.UInt16)
                {
                    array = BitConverter.GetBytes((ushort)o);
                    if (BitConverter.IsLittleEndian) Array.Reverse(array);
                }
                else if (t == TypeCode.Byte)
                {
                    array = new byte[] { ((byte)o) };
                }
            }
            return array;
        }
        /// <summary>
        /// Sums every byte except the last two into a 16-bit total that wraps past 65535, then
        /// compares it with the last two bytes read high byte first. For {1,2,3,4,5,6,0,21},
        /// 1+2+3+4+5+6 = 21 matches 0x00 0x15. Null, or data shorter than CommandResponse.Length,
        /// fails.
        /// </summary>
        private bool ValidateChecksum(byte[] data)
        {
            bool result = false;

            if ((data != null)
               && (data.Length >= CommandResponse.Length))
            {
                ushort checksum = 0;
                for (int i = 0; i < (data.Length - 2); i++)
                {
                    checksum += data[i];
                }

                result = (checksum == ((data[(data.Length - 2)] << 8) + data[(data.Length - 1)]));                
            }

            return result;
        }

        /// <summary>
        /// A reply passes when it is at least a response long, starts with both start bytes, echoes
        /// the command address, carries the low byte of param in its data byte, and has a valid
        /// checksum; a param above 255 is compared by its low byte only.
        /// </summary>
        private bool ValidateResponse(byte[] data, CommandAddress command, ushort param)
        {
            bool result = false;

            if (data != null
                && (data.Length >= CommandResponse.Length)
                && (data[CommandResponse.StartByteAddress1] == CommandStructure.StartByte1)
                && (data[CommandResponse.StartByteAddress2] == CommandStructure.StartByte2)                                
                && (data[CommandResponse.CommandAddress] == (byte)command)
                && (data[CommandResponse.DataAddress] == ((byte)param)))
            {
                result = ValidateChecksum(data);
            }

            return result;
        }
             
        /// <summary>
        /// A measurement frame needs exactly MeasurementLength bytes, both start bytes, the
        /// expected frame length byte, and a valid checksum.
        /// </summary>
        private bool ValidateMeasurement(byte[] data)
        {
            bool result = false;

            if (data != null && (data.Length == CommandResponse.MeasurementLength))
            {
                if ((data[CommandResponse.StartByteAddress1] == CommandStructure.StartByte1)
                && (data[CommandResponse.StartByteAddress2] == CommandStructure.StartByte2)
                  && (data[CommandResponse.FrameLengthAddressL] == CommandResponse.MeasurementDataLength))
                {
                    result = ValidateChecksum(data);
                }

                // A frame of the right length that fails these checks clears the link. Null or
                // wrong-length data returns false without clearing.
                if (!result)
                {
                    Clear();
                }
                else if (data.ToUInt16(MeasurementResultAddress.ECO2) == 0)
                {
                    // A frame that checks out but reports an ECO2 of 0 is also rejected, without
                    // clearing.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes and reads use address 0, the serial stream; a zombie device is skipped, so Read
        /// then returns null.
        /// </summary>
        private void Write(byte[] data)
        {
            lock (deviceSemaphore)
            {
                if (!IsZombie)
                {
                    device.Write(0, data);
                }
            }
        }

        private byte[] Read(ushort len)
        {
            byte[] data = null;
            lock (deviceSemaphore)
            {
                if (!IsZombie)
                {
                    data = device.Read(0, len);
                }
            }
            return data;
        }

        /// <summary>
        /// Holding deviceSemaphore across the write and the read keeps another thread's command out
        /// from between a request and its reply. The lock is a Monitor, so the nested locks in
        /// Write and Read re-enter it.
        /// </summary>
        private byte[] Invoke(byte[] command, byte responseLen=8)
        {
            lock (deviceSemaphore)
            {                
                Write(command);
                return Read(responseLen);
            }
        }

        private void Clear()
        {
            lock (deviceSemaphore)
            {
                if (!IsZombie)
                {
                    device.Clear();
                }
            }
        }

        #endregion

        #region Basic Operation

        public bool SetOperatingMode(OperatingMode m, bool force=false)
        {
            var result = false;
            // Taken before the lock: the device's reply is read and checked only when the mode is
            // STANDARD. From IDLE the command is sent and the new mode assumed; IDLE to STANDARD
            // writes SetWake, reads nothing and returns true.
            var healthCheck = OpMode == OperatingMode.STANDARD;
            lock (deviceSemaphore)
            {
                // Without force, asking for the current mode sends nothing and returns false.
                if (OpMode != m || force)
                {
                    switch (m)
                    {
                        case OperatingMode.IDLE:
                            {
                                Write(Command.SetIdle);
                                break;
                            }

                        case OperatingMode.STANDARD:
                            {
                                Write(Command.SetWake);
                                break;
                            }
                    }

                    if (!healthCheck || ValidateResponse(Read(CommandResponse.Length), CommandAddress.OperationMode, (ushort)m))
                    {
                        OpMode = m;
                        result = true;
                    }
                    else if (force || MeasureMode == MeasurementMode.ACTIVE)
                    {
                        // A failed check still records the mode when forced or in active
                        // measurement mode, but the method returns false.
                        OpMode = m;
                    }
                }
            }
            return result;
        }

        public bool SetMeasurementMode(MeasurementMode m, bool force = false)
        {
            var result = false;
            lock (deviceSemaphore)
            {
                if (MeasureMode != m || force)
                {
                    switch (m)
                    {
                        case MeasurementMode.PASSIVE:
                            {
                                Write(Command.SetMeasurementModePassive);
                                break;
                            }

                        case MeasurementMode.ACTIVE:
                            {
                                Write(Command.SetMeasurementModeActive);
                                break;
                            }
                    }

                    // Unlike SetOperatingMode, the reply is always read and checked here.
                    if (ValidateResponse(Read(CommandResponse.Length), CommandAddress.MeasurementMode, (ushort)m))
                    {
                        MeasureMode = m;
                        result = true;
                    }
                    else if (force || MeasureMode == MeasurementMode.ACTIVE)
                    {
                        MeasureMode = m;
                    }
                }
            }
            return result;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created in the constructor, started and stopped with measurement, and updated after each
        /// valid frame.
        /// </summary>
        public MeasurementLogger Logger { get; private set; }

        private string _Serial = "";
        public string Serial
        {
            get
            {
                return _Serial;
            }
            internal set
            {
                 SetProperty(ref _Serial, value);
            }
        }

        private string _SensorSerial = "";
        public string SensorSerial
        {
            get
            {
                return _SensorSerial;
            }
            internal set
            {
                SetProperty(ref _SensorSerial, value);
            }
        }

        private string _IODeviceSerial = "";
        public string IODeviceSerial
        {
            get
            {
                return _IODeviceSerial;
            }
            internal set
            {
                SetProperty(ref _IODeviceSerial, value);
            }
        }

        /// <summary>
        /// Measured values: this class sets them from each valid frame in InternalMeasurementUpdate
        /// and keeps the last values when a frame is rejected.
        /// </summary>
        private double _PM_1_0;
        public double PM_1_0
        {
            get
            {
                return _PM_1_0;
            }
            internal set
            {
                SetProperty(ref _PM_1_0, value);
            }
        }

        private double _PM_2_5;
        public double PM_2_5
        {
            get
            {
                return _PM_2_5;
            }
            internal set
            {
                SetProperty(ref _PM_2_5, value);
            }
        }

        private double _PM_10;
        public double PM_10
        {
            get
            {
                return _PM_10;
            }
            internal set
            {
                SetProperty(ref _PM_10, value);
            }
        }

        private double _PMInAir_1_0;
        public double PMInAir_1_0
        {
            get
            {
                return _PMInAir_1_0;
            }
            internal set
            {
                SetProperty(ref _PMInAir_1_0, value);
            }
        }

        private double _PMInAir_2_5;
        public double PMInAir_2_5
        {
            get
            {
                return _PMInAir_2_5;
            }
            internal set
            {
                SetProperty(ref _PMInAir_2_5, value);
            }
        }

        private double _PMInAir_10;
        public double PMInAir_10
        {
            get
            {
                return _PMInAir_10;
            }
            internal set
            {
                SetProperty(ref _PMInAir_10, value);
            }
        }

        private double _NoParticles_0_3;
        public double NoParticles_0_3
        {
            get
            {
                return _NoParticles_0_3;
            }
            internal set
            {
                SetProperty(ref _NoParticles_0_3, value);
            }
        }

        private double _NoParticles_0_5;
        public double NoParticles_0_5
        {
            get
            {
                return _NoParticles_0_5;
            }
            internal set
            {
                SetProperty(ref _NoParticles_0_5, value);
            }
        }

        private double _NoParticles_1_0;
        public double NoParticles_1_0
        {
            get
            {
                return _NoParticles_1_0;
            }
            internal set
            {
                SetProperty(ref _NoParticles_1_0, value);
            }
        }

        private double _NoParticles_2_5;
        public double NoParticles_2_5
        {
            get
            {
                return _NoParticles_2_5;
            }
            internal set
            {
                SetProperty(ref _NoParticles_2_5, value);
            }
        }

        private double _NoParticles_5_0;
        public double NoParticles_5_0
        {
            get
            {
                return _NoParticles_5_0;
            }
            internal set
            {
                SetProperty(ref _NoParticles_5_0, value);
            }
        }

        private double _NoParticles_10;
        public double NoParticles_10
        {
            get
            {
                return _NoParticles_10;
            }
            internal set
            {
                SetProperty(ref _NoParticles_10, value);
            }
        }

        private double _TVOC;
        public double TVOC
        {
            get
            {
                return _TVOC;
            }
            internal set
            {
                SetProperty(ref _TVOC, value);
            }
        }

        private double _ECO2;
        public double ECO2
        {
            get
            {
                return _ECO2;
            }
            internal set
            {
                SetProperty(ref _ECO2, value);
            }
        }

        private double _NO2;
        public double NO2
        {
            get
            {
                return _NO2;
            }
            internal set
            {
                SetProperty(ref _NO2, value);
            }
        }

        private double _T_comp;
        public double T_comp
        {
            get
            {
                return _T_comp;
            }
            internal set
            {
                SetProperty(ref _T_comp, value);
            }
        }

        private double _RH_comp;
        public double RH_comp
        {
            get
            {
                return _RH_comp;
            }
            internal set
            {
                SetProperty(ref _RH_comp, value);
            }
        }

        private double _T_raw;
        public double T_raw
        {
            get
            {
                return _T_raw;
            }
            internal set
            {
                SetProperty(ref _T_raw, value);
            }
        }

        private double _RH_raw;
        public double RH_raw
        {
            get
            {
                return _RH_raw;
            }
            internal set
            {
                SetProperty(ref _RH_raw, value);
            }
        }

        private double _RS1;
        public double RS1
        {
            get
            {
                return _RS1;
            }
            internal set
            {
                SetProperty(ref _RS1, value);
            }
        }

        private double _RS2;
        public double RS2
        {
            get
            {
                return _RS2;
            }
            internal set
            {
                SetProperty(ref _RS2, value);
            }
        }

        private double _RS3;
        public double RS3
        {
            get
            {
                return _RS3;
            }
            internal set
            {
                SetProperty(ref _RS3, value);
            }
        }

        private double _RS4;
        public double RS4
        {
            get
            {
                return _RS4;
            }
            internal set
            {
                SetProperty(ref _RS4, value);
            }
        }

        private AirQualityIndex_UBA _AQI;
        public AirQualityIndex_UBA AQI
        {
            get
            {
                return _AQI;
            }
            internal set
            {
                SetProperty(ref _AQI, value);
            }
        }

        /// <summary>
        /// Set by Reset from the 16-bit version field, then overwritten by the one-byte value in
        /// each valid measurement frame.
        /// </summary>
        private string _FirmwareVersion;
        public string FirmwareVersion
        {
            get
            {
                return _FirmwareVersion;
            }
            internal set
            {
                SetProperty(ref _FirmwareVersion, value);
            }
        }

        private ErrorCode _ErrorCode;
        public ErrorCode Error
        {
            get
            {
                return _ErrorCode;
            }
            internal set
            {
                SetProperty(ref _ErrorCode, value);
            }
        }

        /// <summary>
        /// Zero until Reset reads a version frame with a valid checksum.
        /// </summary>
        public UInt64 UniqueDeviceId { get; private set; }

        /// <summary>
        /// Starts as STANDARD, so the first SetOperatingMode reads and checks the device's reply.
        /// </summary>
        private OperatingMode _OperatingMode = OperatingMode.STANDARD;
        public OperatingMode OpMode
        {
            get
            {
                return _OperatingMode;
            }
            internal set
            {
                SetProperty(ref _OperatingMode, value);
            }
        }
        
        private MeasurementMode _MeasurementMode;
        public MeasurementMode MeasureMode
        {
            get
            {
                return _MeasurementMode;
            }
            internal set
            {
                SetProperty(ref _MeasurementMode, value);
            }
        }
        #endregion


        /// <summary>
        /// The clear and the forced wake run before the base class starts the cycle, so the first
        /// update finds the device awake. The base return value is ignored, as it is targetInterval
        /// too.
        /// </summary>
        public override int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccruacy = false)
        {
            Logger.Start();
            
            Clear();
            opModeBeforeMeasurement = OpMode;
            SetOperatingMode(OperatingMode.STANDARD, true);

            base.StartMeasurement(updateInternal, targetInterval, highAccruacy);
            
            return targetInterval;
        }

        public override void StopMeasurement()
        {
            // The base call stops the cycle and joins its thread, unless called from that thread,
            // before the link is cleared and the mode restored. The restore is not forced, so
            // nothing is sent when OpMode already equals the saved mode.
            base.StopMeasurement();
            Logger.Stop();
            Clear();
            SetOperatingMode(opModeBeforeMeasurement);
        }

        protected override bool InternalMeasurementUpdate(out double sync)
        {   
            bool result = false;
            byte[] data = null;            
            sync = 0.0;

            // In active mode the device's frame is just read; in passive mode a request is sent
            // and its reply read within one Invoke.
            if (MeasureMode == MeasurementMode.ACTIVE)
            {
                data = Read(CommandResponse.MeasurementLength);
            }
            else
            {
                data = Invoke(Command.PassiveMeasurement, CommandResponse.MeasurementLength);
            }

            // sync runs from here, after the read, to after all properties are set, so it covers
            // decoding and the property updates; it stays 0 for a rejected frame.
            var t = DateTime.Now;
            if (ValidateMeasurement(data))
            {
                // Each value is read high byte first at its offset; the four RS values are 32-bit
                // and the rest 16-bit.
                PM_1_0 = data.ToUInt16(MeasurementResultAddress.PM_1_0);
                PM_2_5 = data.ToUInt16(MeasurementResultAddress.PM_2_5);
                PM_10 = data.ToUInt16(MeasurementResultAddress.PM_10);
                PMInAir_1_0 = data.ToUInt16(MeasurementResultAddress.PMInAir_1_0);
                PMInAir_2_5 = data.ToUInt16(MeasurementResultAddress.PMInAir_2_5);
                PMInAir_10 = data.ToUInt16(MeasurementResultAddress.PMInAir_10);
                NoParticles_0_3 = data.ToUInt16(MeasurementResultAddress.NoParticles_0_3);
                NoParticles_0_5 = data.ToUInt16(MeasurementResultAddress.NoParticles_0_5);
                NoParticles_1_0 = data.ToUInt16(MeasurementResultAddress.NoParticles_1_0);
                NoParticles_2_5 = data.ToUInt16(MeasurementResultAddress.NoParticles_2_5);
                NoParticles_5_0 = data.ToUInt16(MeasurementResultAddress.NoParticles_5_0);
                NoParticles_10 = data.ToUInt16(MeasurementResultAddress.NoParticles_10);
                TVOC = data.ToUInt16(MeasurementResultAddress.TVOC);
                ECO2 = data.ToUInt16(MeasurementResultAddress.ECO2);
                NO2 = data.ToUInt16(MeasurementResultAddress.NO2);
                // Temperature and humidity arrive in tenths: a raw 225 gives 22.5.
                T_comp = data.ToUInt16(MeasurementResultAddress.T_comp) * 0.1;
                RH_comp = data.ToUInt16(MeasurementResultAddress.RH_comp) * 0.1;
                T_raw = data.ToUInt16(MeasurementResultAddress.T_raw) * 0.1;
                RH_raw = data.ToUInt16(MeasurementResultAddress.RH_raw) * 0.1;
                RS1 = data.ToUInt32(MeasurementResultAddress.RS1);
                RS2 = data.ToUInt32(MeasurementResultAddress.RS2);
                RS3 = data.ToUInt32(MeasurementResultAddress.RS3);
                RS4 = data.ToUInt32(MeasurementResultAddress.RS4);
                AQI = (AirQualityIndex_UBA)data[MeasurementResultAddress.AQI];
                FirmwareVersion = data[MeasurementResultAddress.FirmwareVersion].ToString();
                Error = (ErrorCode)data[MeasurementResultAddress.ErrorCode];
                result = true;
                sync = (DateTime.Now - t).TotalMilliseconds;
                // NewData fires only for valid frames, before the logger records the frame.
                InvokeNewData();
                Logger.Update();
            }
            return result;
        }

        #region Derived Values

        /// <summary>
        /// The numeric value of the AQI enum as a double.
        /// </summary>
        public double AqiValue => (byte)AQI;

        public 
        double AbsoluteHumidity
        {
            get
            {
                var t = TemperatureCelsius;
                // Multiplies 6.112·exp(17.67t/(t+243.5)) by 2.1674·RelativeHumidity and divides by
                // the temperature in kelvin. For t = 20 and RelativeHumidity = 50: about 23.4 ×
                // 2.1674 × 50 / 293.15 ≈ 8.6.
                return 6.112 * Math.Exp(17.67 * t / (t + 243.5)) * 2.1674 * RelativeHumidity / (273.15 + t);
            }
        }

        /// <summary>
        /// An obsolete alias of T_comp, still read by AbsoluteHumidity and DewPoint.
        /// </summary>
        [Obsolete]
        public
        double TemperatureCelsius => T_comp;

        [Obsolete]
        public 
        double RelativeHumidity => RH_comp;

        public 
        double DewPoint
        {
            get
            {  
                // tr is 373.15 over the temperature in kelvin, and mr is a base-10 logarithm built
                // from tr. tmle is the natural log of 10^(mr−3) × RelativeHumidity / 0.61078, and
                // the result is 241.88·tmle/(17.558−tmle). For t = 20 and RelativeHumidity = 50:
                // 10^mr ≈ 23.4, tmle ≈ 0.65, and a dew point of about 9.3.
                var t = TemperatureCelsius;
                var tmin = 273.15 + t;
                var tr = 373.15 / tmin;
                var mr = -7.90298 * (tr - 1) + 5.02808 * Math.Log10(tr) - 1.3816e-7 * (Math.Pow(10, 11.344 * (1 - 1 / tr)) - 1) + 0.0081328 * (Math.Pow(10, -3.49149 * (tr - 1)) - 1) + Math.Log10(1013.246);

                var tmle = Math.Log(Math.Pow(10, mr - 3) * RelativeHumidity / 0.61078);
                return 241.88 * tmle / (17.558 - tmle);
            }
        }
        #endregion
    }
}
