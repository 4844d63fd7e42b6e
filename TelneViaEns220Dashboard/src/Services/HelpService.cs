/*
 * Builds one HelpInfo at construction and hands back that same stored value from every GetHelpInfo
 * call.
 */
using TelneVia.Ens220Dashboard.Models;
using TelneVia.Ens220Dashboard.Services.Interfaces;

namespace TelneVia.Ens220Dashboard.Services
{
  public class HelpService : IHelpService
  {
    /// <summary>
    /// Only this class can assign it, but derived classes can read it.
    /// </summary>
    protected HelpInfo HelpInfo { get; private set; }

    public HelpService()
    {
      this.HelpInfo = new HelpInfo();
    }

    public HelpInfo GetHelpInfo()
    {
      return this.HelpInfo;
    }
  }
}
