namespace TelneVia.Ens160Dashboard.Models
{
	/// <summary>
	/// Represents a <c>NavigationContext</c> enumeration object for the dashboard controls.
	/// </summary>
	public enum NavigationContext
	{
		Dashboard = 0,

		Test = 1,

		Graphs = 2,

		OperatingMode = 3,

		CustomPattern = 4,

		LoggingSettings = 5,

		System = 6
	}
}
