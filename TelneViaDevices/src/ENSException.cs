/*
 * An exception that carries an ErrorCode with its message; the APC1 driver throws it with
 * COMMUNICATION when a device cannot be inited or does not answer as expected.
 */
using System;

namespace TelneVia.Devices
{
    public class ENSException : Exception
    {
        public enum ErrorCode
        {
            COMMUNICATION
        }

        public ErrorCode Code { get; }

        public ENSException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }
}
