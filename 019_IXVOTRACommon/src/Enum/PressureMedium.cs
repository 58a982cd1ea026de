namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Gas is the default value (0).
    /// </summary>
    public enum PressureMedium
    {
        Gas,
        Water,
        Oil,
        // Used by the project's other parts; appended, so earlier values stay.
        Liquid,
    }
}
