using TelneVia.Ens160Dashboard.Models;

namespace TelneVia.Ens160Dashboard.Services.Interfaces
{
	/// <summary>
	/// Defines a service interface that can be used to access an applications help utility.
	/// </summary>
	public interface IHelpService
	{
		#region Functions

		/// <summary>
		/// Gets the help info object.
		/// </summary>
		HelpInfo GetHelpInfo();

		#endregion
	}
}
