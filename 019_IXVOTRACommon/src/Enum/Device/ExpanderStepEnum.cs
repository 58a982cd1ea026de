namespace IXVOTRA.Common.Enum.Device.Controller
{
    /// <summary>
    /// Step of the load volume expander as the liquid board reports it; 0 = idle.
    /// </summary>
    public enum ExpanderStepEnum : byte
    {
        None = 0,
    }
}
