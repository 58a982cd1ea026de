using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 系统状态
    /// </summary>
    public enum ExtendInterfaceSystemStatus
    {
        /// <summary>
        /// 正在加压
        /// </summary>
        Control,
        /// <summary>
        /// 正在测量
        /// </summary>
        Measure,
        /// <summary>
        /// 正在排气
        /// </summary>
        Vent,
        /// <summary>
        /// 已经稳定
        /// </summary>
        Stabled,
        /// <summary>
        /// 未稳定
        /// </summary>
        UnStabled,
        /// <summary>
        /// 超量程
        /// </summary>
        OverRange,
        /// <summary>
        /// 正压泵气压不足
        /// </summary>
        PositiveSupplyPressureOverrange,
        /// <summary>
        /// 负压泵气压不足
        /// </summary>
        VaccumSupplyPressureOverrange,
        // Used by the project's other parts; appended, so earlier values stay.
        PositivePressureEnsureTimeOut,
        VacuumPressureEnsureTimeOut,
    }
}
