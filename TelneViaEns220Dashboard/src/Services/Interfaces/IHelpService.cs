/*
 * Contract whose single method supplies a HelpInfo.
 */
using TelneVia.Ens220Dashboard.Models;

namespace TelneVia.Ens220Dashboard.Services.Interfaces
{
    public interface IHelpService
    {
        HelpInfo GetHelpInfo();
    }
}
