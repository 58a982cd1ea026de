namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Gas is the default value (0).
    /// </summary>
    public enum PressureMedium
    {
        Gas,
        Water,
        Oil
    }
}
