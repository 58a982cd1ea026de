namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// VentToZero is the default value (0).
    /// </summary>
    public enum ZeroPointControlStrategy
    {
        VentToZero,
        ControlToZero
    }
}
