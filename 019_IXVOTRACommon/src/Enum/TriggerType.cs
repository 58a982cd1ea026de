namespace IXVOTRA.Common.Enum
{
    public enum TriggerType
    {
        /// <summary>
        /// Increased is the default value (0).
        /// </summary>
        Increased,
        Disappeared,
        // Used by the project's other parts; appended, so earlier values stay.
        NNGTrigger,
    }
}
