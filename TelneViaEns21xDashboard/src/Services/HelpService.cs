/*
 * Builds one HelpInfo at construction and returns that same instance from every GetHelpInfo call.
 */
using TelneVia.Ens21xDashboard.Models;
using TelneVia.Ens21xDashboard.Services.Interfaces;

namespace TelneVia.Ens21xDashboard.Services
{
    public class HelpService : IHelpService
    {
		/// <summary>
		/// Set only in the constructor.
		/// </summary>
		protected HelpInfo HelpInfo { get; private set; }

		public HelpService()
		{
			HelpInfo = new HelpInfo();
		}

        /// <see cref="IHelpService.GetHelpInfo"/>
        public HelpInfo GetHelpInfo() => HelpInfo;
    }
}
