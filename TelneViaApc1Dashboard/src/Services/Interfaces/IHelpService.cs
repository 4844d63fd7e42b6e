/*
 * Contract with one method that supplies a HelpInfo model.
 */
using TelneVia.Apc1Dashboard.Models;

namespace TelneVia.Apc1Dashboard.Services.Interfaces
{
    public interface IHelpService
    {
        HelpInfo GetHelpInfo();
    }
}
