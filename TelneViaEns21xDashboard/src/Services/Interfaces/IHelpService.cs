/*
 * Declares a single call that supplies the application's HelpInfo.
 */
using TelneVia.Ens21xDashboard.Models;


namespace TelneVia.Ens21xDashboard.Services.Interfaces
{
    public interface IHelpService
    {
        HelpInfo GetHelpInfo();
    }
}
