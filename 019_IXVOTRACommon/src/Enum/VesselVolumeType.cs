namespace IXVOTRA.Common.Enum
{
    public enum VesselVolumeType
    {
        /// <summary>
        /// Adaption is the default value (0).
        /// </summary>
        Adaption,
        Manual,
        Normal,
        // Used by the project's other parts; appended, so earlier values stay.
        None,
        InfinitProvengind,
        Small,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        Fixed = Manual,
    }
}
