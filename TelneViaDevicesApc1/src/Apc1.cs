/*
 * Builds command frames for the Apc1 sensor's serial protocol and names the byte offsets of its
 * responses, alongside one shared DeviceManager that finds Apc1 units on USB serial ports.
 * CommandStructure turns a CommandAddress and a 16-bit parameter into a checksummed frame, and
 * Command holds the finished frames for the fixed requests. MeasurementResultAddress,
 * SensorVersionResultAddress and CommandResponse give the positions at which reply bytes are read.
 * DeviceManager matches enumerated ports to known devices by serial number, so a reconnected unit
 * is revived rather than duplicated.
 */
using TelviTia.min.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace TelneVia.Devices.Apc1
{

    public partial class Apc1 : Chip
    {

        #region Singleton handling

        /// <summary>
        /// Lazy creates the DeviceManager on the first read of SharedDeviceManager, and by default
        /// only one thread runs the factory, so every caller gets the same instance.
        /// </summary>
        private static readonly Lazy<DeviceManager> _SharedDeviceManager = new Lazy<DeviceManager>(() => { return new DeviceManager(); });
        public static Apc1.DeviceManager SharedDeviceManager
        {
            get
            {
                return _SharedDeviceManager.Value;
            }
        }

        #endregion
                
        public enum AirQualityIndex_UBA: byte
        {
            Unknown=0, 
            Excellent=1, 
            Good=2, 
            Moderate=3, 
            Poor=4, 
            Unhealthy=5
        }

        public enum OperatingMode: ushort
        {
            IDLE=0,
            STANDARD=1
        }

        public enum MeasurementMode: ushort
        {
            PASSIVE=0, 
            ACTIVE=1
        }

        /// <summary>
        /// The values are separate bits, so several faults can be reported at once; for example 3
        /// means TooManyFanRestarts and FanSpeedTooLow together, while bit value 4 has no name
        /// here.
        /// </summary>
        [Flags]
        public enum ErrorCode: byte
        {
            TooManyFanRestarts=1, 
            FanSpeedTooLow=2, 
            FanStartUpError=8, 
        }

        /// <summary>
        /// CommandStructure writes this value as the third byte of every request frame.
        /// </summary>
        public enum CommandAddress : byte
        {
            MeasurementMode=0xE1,
            RequestMeasurement=0xE2,
            OperationMode = 0xE4,            
            ReadSensorVersion = 0xE9
        }

        /// <summary>
        /// Byte offsets into the 64-byte measurement reply (CommandResponse.MeasurementLength);
        /// offsets step by two up to RS1, by four from RS1 to AQI, and by one from AQI to the end,
        /// so the two checksum bytes sit at 62 and 63.
        /// </summary>
        public class MeasurementResultAddress
        {
            public static readonly byte PM_1_0 = 4;
            public static readonly byte PM_2_5 = 6;
            public static readonly byte PM_10 = 8;
            public static readonly byte PMInAir_1_0 = 10;
            public static readonly byte PMInAir_2_5 = 12;
            public static readonly byte PMInAir_10 = 14;
            public static readonly byte NoParticles_0_3 = 16;
            public static readonly byte NoParticles_0_5 = 18;
            public static readonly byte NoParticles_1_0 = 20;
            public static readonly byte NoParticles_2_5 = 22;
            public static readonly byte NoParticles_5_0 = 24;
            public static readonly byte NoParticles_10 = 26;
            public static readonly byte TVOC = 28;
            public static readonly byte ECO2 = 30;
            public static readonly byte NO2 = 32;
            public static readonly byte T_comp = 34;
            public static readonly byte RH_comp = 36;
            public static readonly byte T_raw = 38;
            public static readonly byte RH_raw = 40;
            public static readonly byte RS1 = 42;
            public static readonly byte RS2 = 46;
            public static readonly byte RS3 = 50;
            public static readonly byte RS4 = 54;
            public static readonly byte AQI = 58;
            public static readonly byte FirmwareVersion = 60;
            public static readonly byte ErrorCode = 61;
            public static readonly byte CheckSumH = 62;
            public static readonly byte CheckSumL = 63;
        }

        /// <summary>
        /// Byte offsets into the sensor version reply, whose length is
        /// CommandResponse.SensorVersionLength, that is 23 bytes.
        /// </summary>
        public class SensorVersionResultAddress
        {
            public static readonly byte UID = 10;
            public static readonly byte FirmwareVersion = 19;
        }

        /// <summary>
        /// One request frame: the two fixed start bytes, a command byte, a 16-bit parameter and a
        /// 16-bit checksum over all of them.
        /// </summary>
        public struct CommandStructure
        {
            public const byte StartByte1 = 0x42;
            public const byte StartByte2 = 0x4D;

            private
            byte Command;
            ushort Param;
            ushort Checksum;

            public CommandStructure(CommandAddress command, ushort param=0)
            {
                Command = (byte)command;
                Param = param;                
                // The sum is taken as int and truncated to ushort, so it wraps modulo 65536; for
                // example MeasurementMode with ACTIVE gives 0x42 + 0x4D + 0xE1 + 1 = 369 = 0x0171.
                Checksum = (ushort)(StartByte1 + StartByte2 + Command + Param);
            }

            /// <summary>
            /// With only a command given, this overload is chosen and Param is 0, as used for
            /// RequestMeasurement and ReadSensorVersion.
            /// </summary>
            public CommandStructure(CommandAddress command): this(command, (ushort)0) { }

            /// <summary>
            /// The typed overloads pass the enum's numeric value on as Param, so the checksum
            /// covers it like any other parameter.
            /// </summary>
            public CommandStructure(CommandAddress command, MeasurementMode param = MeasurementMode.PASSIVE) : this(command, (ushort)param) { }

            public CommandStructure(CommandAddress command, OperatingMode param = OperatingMode.IDLE) : this(command, (ushort)param) { }

            /// <summary>
            /// Gives a 7-byte frame: start bytes, command, then Param and Checksum as two bytes
            /// each, in whatever byte order ToByteParam produces.
            /// </summary>
            public byte[] ToBytes()
            {
                var ms = new MemoryStream();
                ms.Write(new byte[] { StartByte1 }, 0, 1);
                ms.Write(new byte[] { StartByte2 }, 0, 1);
                ms.Write(new byte[] { Command }, 0, 1);
                ms.Write(ToByteParam(Param), 0, 2);
                ms.Write(ToByteParam(Checksum), 0, 2);         
                return ms.ToArray();
            }
        }
        
        public class Command
        {
            /// <summary>
            /// Each frame is built once, when the class is first used, and the same array is handed
            /// out on every access.
            /// </summary>
            public static readonly byte[] SetMeasurementModePassive = new CommandStructure(CommandAddress.MeasurementMode, MeasurementMode.PASSIVE).ToBytes();
            public static readonly byte[] SetMeasurementModeActive = new CommandStructure(CommandAddress.MeasurementMode, MeasurementMode.ACTIVE).ToBytes();
            public static readonly byte[] PassiveMeasurement = new CommandStructure(CommandAddress.RequestMeasurement).ToBytes();
            public static readonly byte[] SetIdle = new CommandStructure(CommandAddress.OperationMode, OperatingMode.IDLE).ToBytes();
            public static readonly byte[] SetWake = new CommandStructure(CommandAddress.OperationMode, OperatingMode.STANDARD).ToBytes();
            public static readonly byte[] ReadSensorVersion = new CommandStructure(CommandAddress.ReadSensorVersion).ToBytes();
        }

        public class CommandResponse
        {
            /// <summary>
            /// A plain command reply is 8 bytes; the addresses below index into it, with the
            /// command echoed at 4 and its data at 5.
            /// </summary>
            public static readonly byte Length = 0x04+0x04;
            public static readonly byte MeasurementLength = 64;
            public static readonly byte MeasurementDataLength = 60;
            public static readonly byte SensorVersionLength = 10 + 8 + 5;
            public static readonly byte StartByteAddress1 = 0;
            public static readonly byte StartByteAddress2 = 1;
            public static readonly byte FrameLengthAddressH = 2;
            public static readonly byte FrameLengthAddressL = 3;
            public static readonly byte CommandAddress = 4;
            public static readonly byte DataAddress = 5;
            public static readonly byte ChecksumAddressH = 6;
            public static readonly byte ChecksumAddressL = 7;
        }

        public sealed class DeviceManager : TelneVia.Devices.DeviceManager<Apc1>
        {
            /// <summary>
            /// Vendor and product ID pairs of three USB-serial bridge chips; ports with any other
            /// ID are skipped by enumeration.
            /// </summary>
            private static UsbId UsbId_CH340 = new UsbId(0x1A86, 0x7523);
            private static UsbId UsbId_FT232 = new UsbId(0x0403, 0x6001);
            private static UsbId UsbId_CP2102 = new UsbId(0x10C4, 0xEA60);
            private static UsbId[] UsbId_ValidDevices = { UsbId_CH340, UsbId_FT232, UsbId_CP2102 };

            protected override void AddNewDevices()
            {
                var serials = UsbSerial.Enumerate(UsbId_ValidDevices);
                foreach (var device in serials)
                {
                    // The port's serial number is the key that links it to an Apc1 already held in
                    // Devices.
                    var serialNumber = device.ReadSerialNumber();
                    bool found = false;
                    foreach (var apc in Devices)
                    {
                        if (apc.RawSerial.Equals(serialNumber))
                        {
                            found = true;
                            // A known device that had gone away is reattached to the newly found
                            // port, so its existing object and state are kept.
                            if (apc.IsZombie)
                            {
                                apc.Revive(device);
                            }
                            break;
                        }
                    }
                    // Only unknown ports are opened: 9600 baud, no parity, 8 data bits, one stop
                    // bit, with the other arguments passed as given; if Init returns false the
                    // port is skipped on this pass.
                    if (found == false &&
                        device.Init(9600, Parity.None, 8, StopBits.One, 1500, 8, 64))
                    {
                        // If the constructor or Init(false) throws, nothing is added, so the same
                        // port is tried again on the next AddNewDevices call.
                        try
                        {
                            Apc1 newApc = new Apc1(device);
                            newApc.Init(false);
                            Devices.Add(newApc);
                            continue;
                        }
                        catch (Exception)
                        {
                            // No special action if measurement can not be accessed.
                            // Device may be not free.
                        }                        
                    }
                }
            }

            /// <summary>
            /// Removes from activeDevices each device whose serial is still enumerated and returns
            /// what is left, that is, the devices no longer present; the caller's list is changed
            /// in place.
            /// </summary>
            protected override List<Apc1> FindMissingDevices(List<Apc1> activeDevices)
            {
                var serials = UsbSerial.Enumerate(UsbId_ValidDevices);
                foreach (var device in serials)
                {
                    var serialNumber = device.ReadSerialNumber();

                    foreach (var apc in activeDevices)
                    {
                        if (apc.RawSerial.Equals(serialNumber))
                        {
                            // Breaking right after Remove keeps the foreach from continuing over a
                            // list it just changed, which would throw InvalidOperationException.
                            activeDevices.Remove(apc);
                            break;
                        }
                    }

                }
                return activeDevices;
            }
        };
    }

}
