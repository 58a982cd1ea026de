namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// RoundTrip is the default value (0).
    /// </summary>
    public enum TravelMode
    {
        RoundTrip,
        OneWay,
        // 027 (UI) spellings used as case labels.
        SingleRoute = OneWay,
        Round = RoundTrip,
    }
}
