namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// VentToZero is the default value (0).
    /// </summary>
    public enum ZeroPointControlStrategy
    {
        VentToZero,
        ControlToZero,
        // Used by the project's other parts; appended, so earlier values stay.
        None,
    }
}
