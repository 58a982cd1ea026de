using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 控制板卡上压力模块类型
    /// </summary>
    public enum BoardPMType
    {
        /// <summary>
        /// -1 marks an unknown module, and 0 has no name in this enum.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// 控制模块
        /// </summary>
        Controlling = 1,

        /// <summary>
        /// 高压量程模块
        /// </summary>
        PMH = 2,

        /// <summary>
        /// 低压量程模块
        /// </summary>
        PML = 3,

        /// <summary>
        /// 外置压力源A
        /// </summary>
        ExtA = 4,

        /// <summary>
        /// 外置压力源B
        /// </summary>
        ExtB = 5,

        /// <summary>
        /// 大气模块
        /// </summary>
        ATM = 6,

        /// <summary>
        /// 大气模块
        /// </summary>
        BPM = 7,

    }
}
