/*
 * The six contexts that IMainWindowViewModel.ActiveContext can hold.
 */
namespace TelneVia.Ens220Dashboard.Models
{
    public enum NavigationContext
    {
        Dashboard,
        Test,
        Graphs,
        Configuration,
        LoggingSettings,
        System
    }
}
