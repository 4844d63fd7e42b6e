using TelneVia.Apc1Dashboard.Models;
using TelneVia.Apc1Dashboard.Services.Interfaces;

namespace TelneVia.Apc1Dashboard.Services
{
    /// <summary>
    /// Provides access to help information that is needed in the GUI.
    /// This is currently a dummy implementation for the APC1 example application.
    /// </summary>
    public class HelpService : IHelpService
    {
        /// <summary>
        /// Gets information that is needed to populate the help area, e.g. version information. 
        /// </summary>
        protected HelpInfo HelpInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpService"/> class.
        /// </summary>
        public HelpService()
        {
            HelpInfo = new HelpInfo();
        }

        /// <summary>
        /// Gets <see cref="HelpInfo"/> that is needed to populate the help area, e.g. version information. 
        /// </summary>
        /// <returns>The <see cref="HelpInfo"/> object for APC1 application.</returns>
        public HelpInfo GetHelpInfo() => HelpInfo;
    }
}
