namespace IXVOTRA.Common.Enum
{
    public enum VesselVolumeType
    {
        /// <summary>
        /// Adaption is the default value (0).
        /// </summary>
        Adaption,
        Manual,
        Normal
    }
}
