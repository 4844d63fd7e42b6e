/*
 * Delegate signature for log event handlers taking a sender and LogEventArgs.
 */
namespace TelviTia.Shepherd.Logging
{
    public delegate void LogEventHandler(object sender, LogEventArgs e);
}
