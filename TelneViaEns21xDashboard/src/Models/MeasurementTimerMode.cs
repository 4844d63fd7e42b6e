namespace TelneVia.Ens21xDashboard.Models
{
    /// <summary>
    /// The software timer can be managed manually or  used in internal clock mode
    /// that generates timer ticks at predefined conditions from within the dashboard.
    /// </summary>
    public enum MeasurementTimerMode
    {
        /// <summary>
        /// The application needs to invoke the timer ticks manually. This can be either
        /// due to application logic or simply based on the change of the UI elements.
        /// </summary>
        Manual
        ,
        /// <summary>
        /// The timer ticks are generated internally by the dashboard.
        /// </summary>
        Internal
    }
}
