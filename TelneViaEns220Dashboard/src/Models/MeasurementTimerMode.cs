/*
 * Measurement timer modes with fixed integer values: Manual is 0, Internal is 1.
 */
namespace TelneVia.Ens220Dashboard.Models
{
    public enum MeasurementTimerMode
    {
        Manual = 0,
        Internal = 1
    }
}
