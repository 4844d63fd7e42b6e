/*
 * Sections the user can move between; the main window's ActiveContext holds one of them.
 */
namespace TelneVia.Apc1Dashboard.Models
{
    public enum NavigationContext
    {
        Dashboard,
        Test,
        Graphs,
        OperatingMode,
        LoggingSettings,
        System
    }
}   // namespace TelneVia.Apc1Dashboard.Models
