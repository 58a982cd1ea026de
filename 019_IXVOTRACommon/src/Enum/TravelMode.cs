/*
 * Two travel modes. RoundTrip is 0, so it is the default.
 */
namespace IXVOTRA.Common.Enum
{
    public enum TravelMode
    {
        RoundTrip,
        OneWay,
    }
}
