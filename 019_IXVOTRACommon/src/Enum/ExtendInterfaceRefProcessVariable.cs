using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 扩展接口DRV关联的过程变量
    /// </summary>
    public enum ExtendInterfaceRefProcessVariable
    {
        /// <summary>
        /// 压力
        /// </summary>
        Pressure,

        /// <summary>
        /// 负压源
        /// </summary>
        VSupply,

        /// <summary>
        /// 正压源
        /// </summary>
        Supply,

        /// <summary>
        /// 目标值
        /// </summary>
        Target,
        // Used by the project's other parts; appended, so earlier values stay.
        ControllingVacuum,
    }
}
