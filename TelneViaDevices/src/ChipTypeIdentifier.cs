/*
 * Lists the chip types a device can be identified as, with Undefined and None ahead of the named
 * chips.
 */
namespace TelneVia.Devices
{
    public enum ChipTypeIdentifier
    {
        Undefined,
        None,
        ENS210,
        ENS211,
        ENS212,
        ENS213A,
        ENS215,
        ENS220
    }
}
