namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Manual is the default value (0).
    /// </summary>
    public enum RangeSelectionMode
    {
        Manual,
        Auto,
        // Used by the project's other parts; appended, so earlier values stay.
        AbleMinRange,
        Base,
        SameModule,
        ToRangeFixed,
        UseTestPoint,
    }
}
