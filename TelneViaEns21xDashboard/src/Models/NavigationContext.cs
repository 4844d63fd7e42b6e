/*
 * Lists six navigation targets; the main window view model keeps one as ActiveContext.
 */
namespace TelneVia.Ens21xDashboard.Models
{
    public enum NavigationContext
    {
        Dashboard
        ,
        Test
        ,
        Graphs
        ,
        OperatingMode
        ,
        LoggingSettings
        ,
        System
    }
}
