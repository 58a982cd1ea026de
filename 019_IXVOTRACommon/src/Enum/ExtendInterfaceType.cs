using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 扩展接口信号类型枚举
    /// </summary>
    public enum ExtendInterfaceType
    {
        /// <summary>
        /// CDP接口
        /// </summary>
        CPS,
        /// <summary>
        /// 通用DRV接口1
        /// </summary>
        DRV1,
        /// <summary>
        /// 通用DRV接口2
        /// </summary>
        DRV2,
        /// <summary>
        /// 开关量输出接口1
        /// </summary>
        DO1,
        /// <summary>
        /// 开关量输出接口2
        /// </summary>
        DO2,
        /// <summary>
        /// 开关量输出接口3
        /// </summary>
        DO3,
        /// <summary>
        /// 24 VDC 电源输出
        /// </summary>
        DC24V,
        /// <summary>
        /// 开关接口
        /// </summary>
        Switch,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        DRV_OUT1 = DRV1,
        DRV_OUT2 = DRV2,
        DO1_OUT1 = DO1,
        DO2_OUT1 = DO2,
        DO3_OUT1 = DO3,
        
    }
}
