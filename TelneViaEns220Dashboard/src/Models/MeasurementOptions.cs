/*
 * Carries the options that IDeviceService.StartMeasurement takes.
 */
namespace TelneVia.Ens220Dashboard.Models
{
    public class MeasurementOptions
    {
        public MeasurementTimerMode TimerMode { get; set; }
        public bool EnableMovingAverage { get; set; }
        public TelneVia.Devices.Ens220.Ens220.MovingAverageSamples MovingAverageSamples { get; set; }
        public int TargetIntervalMs { get; set; }

        public MeasurementOptions()
        {
            Reset();
        }

        /// <summary>
        /// The constructor also calls this, so new and reset instances hold the same values: Manual
        /// timer, averaging off with No samples, and a target interval of 10.
        /// </summary>
        public void Reset()
        {
            TimerMode = MeasurementTimerMode.Manual;
            EnableMovingAverage = false;
            MovingAverageSamples = Devices.Ens220.Ens220.MovingAverageSamples.No;
            TargetIntervalMs = 10;
        }
    }
}
