namespace TelneVia.Ens160Dashboard.Models
{
	/// <summary>
	/// Represents the type of abscissa that is used by the graphs.
	/// </summary>
	public enum AbscissaType
	{
		SampleCount = 0,

		DateTime = 1,
	}
}
