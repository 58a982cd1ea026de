namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Manual is the default value (0).
    /// </summary>
    public enum RangeSelectionMode
    {
        Manual,
        Auto,
    }
}
