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
        // Used by the project's other parts; appended, so earlier values stay.
        ATMRefInner = 8,
        IPM = 9,
        ElectricalPM = 10,
        S1PM = 11,
        S2PM = 12,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        IPM_High = PMH,
        HighPressureModule = PMH,
        IPM_Low = PML,
        LowPressureModule = PML,
        PCW = ExtA,
        ExtentionModule = ExtA,
        BarometerModule = ATM,
    }
}
