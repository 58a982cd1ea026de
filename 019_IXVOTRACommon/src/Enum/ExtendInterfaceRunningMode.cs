using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Values are implicit from 0, and the order differs from ExtendInterfaceOutputMode. Shared
    /// names such as Switch or Manual therefore have different numbers, and values must not be cast
    /// between the two.
    /// </summary>
    public enum ExtendInterfaceRunningMode
    {
        /// <summary>
        /// 开关机
        /// </summary>
        Switch,
        /// <summary>
        /// 窗口机
        /// </summary>
        Window,
        /// <summary>
        /// 状态机
        /// </summary>
        Status,
        /// <summary>
        /// 手动模式
        /// </summary>
        Manual,
        /// <summary>
        /// 复零器
        /// </summary>
        ZeroReturner,
        /// <summary>
        /// 气液
        /// </summary>
        GasLiquidSeparator,
        /// <summary>
        /// 不带回差的开关模式下，压力低于设定值时为高电平，大于设定值时为低电平
        /// </summary>
        SwitchWithouDeadband,
        /// <summary>
        /// 远程控制
        /// </summary>
        RemoteControl,
        /// <summary>
        /// 正压泵
        /// </summary>
        PositiveSupply,
        /// <summary>
        /// 负载扩张
        /// </summary>
        LoadVolumeExpander,

        /// <summary>
        /// 气象
        /// </summary>
        Meteorology,
        // Used by the project's other parts; appended, so earlier values stay.
        CalFinished,
        CalOffset,
        CheckingSet,
        Constant,
        ElectricalMasterr,
        FailPass,
        MakeSelection,
        MoveOutExpander,
        ReceiveFrDo,
        Set,
        Span,
        Manual_RemoteControl,
        硬件诊断本机排气,
    }
}
