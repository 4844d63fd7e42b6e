namespace TelneVia.Ens220Dashboard.Models
{
    /// <summary>
    /// Defines types of abscissa.
    /// </summary>
    public enum AbscissaType
    {
        SampleCount,
        DateTime,
    }
}
