namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// SetControl is the default value (0).
    /// </summary>
    public enum SetPointStrategy
    {
        /// <summary>
        /// 点控到值
        /// </summary>
        SetControl,
        /// <summary>
        /// 保持当前
        /// </summary>
        StayCurrent,
        // Used by the project's other parts; appended, so earlier values stay.
        NotSave,
        Split,
    }
}
