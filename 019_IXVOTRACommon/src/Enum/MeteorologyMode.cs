namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 气象模式枚举
    /// </summary>
    public enum MeteorologyMode
    {
        /// <summary>
        /// 未确认
        /// </summary>
        None =-1, 

        /// <summary>
        /// 标准模式
        /// </summary>
        Standard,

        /// <summary>
        /// 验证箱
        /// </summary>
        VerificationBox,
        // Used by the project's other parts; appended, so earlier values stay.
        Computerized,
        HighPrecisionMode,
        
    }
}
