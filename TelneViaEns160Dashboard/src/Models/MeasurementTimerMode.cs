namespace TelneVia.Ens160Dashboard.Models
{
    /// <summary>
    /// Represents the timer mode of a measurement.
    /// </summary>
    public enum MeasurementTimerMode
    {
        Manual = 0,

        Internal = 1,
    }
}
