namespace TelviTia.Shepherd.Logging
{
    public enum LogLevel
    {
        Emergency, // system is unusable
        Alert,  // action must be taken immediately
        Critical,   // critical conditions
        Error,  // error conditions
        Warning,    // warning conditions
        Notice, // normal, but significant, conditions
        Info,   // informational
        Debug,  // debug-level messages
    }
}
