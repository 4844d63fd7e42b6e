/*
 * Lists the two kinds of x-axis: sample count or date and time.
 */
namespace TelneVia.Ens21xDashboard.Models
{
    public enum AbscissaType
    {
        SampleCount,

        DateTime
    }
}
