/*
 * Builds one HelpInfo at construction and returns that stored value on every GetHelpInfo call.
 */
namespace TelneVia.Ens160Dashboard.Services
{
  using TelneVia.Ens160Dashboard.Models;
  using TelneVia.Ens160Dashboard.Services.Interfaces;

  public class HelpService : IHelpService
  {
    /// <summary>
    /// Derived classes can read this, but only this class can set it.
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
