/*
 * Two timer modes for a measurement; Manual is the default argument of StartMeasurement.
 */
namespace TelneVia.Apc1Dashboard.Models
{
    public enum MeasurementTimerMode
    {
        Manual,
        Internal
    }
}   // namespace TelneVia.Apc1Dashboard.Models
