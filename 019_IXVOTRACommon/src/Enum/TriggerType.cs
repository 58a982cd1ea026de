namespace IXVOTRA.Common.Enum
{
    public enum TriggerType
    {
        /// <summary>
        /// Increased is the default value (0).
        /// </summary>
        Increased,
        Disappeared
    }
}
