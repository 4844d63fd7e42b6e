/*
 * Lists numeric comparison kinds, with None first as the default value.
 */
namespace TelviTia.Converters
{
    public enum NumericComparisonType
    {
        None,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThan,
        IsLessThan,
        IsGreaterThanOrEqual,
        IsLessThanOrEqual
    }
}
