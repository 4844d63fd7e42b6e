/*
 * Two choices for the horizontal graph axis: sample count or date and time.
 */
namespace TelneVia.Apc1Dashboard.Models
{
    public enum AbscissaType
    {
        SampleCount,
        DateTime
    }
}   // namespace TelneVia.Apc1Dashboard.Models
