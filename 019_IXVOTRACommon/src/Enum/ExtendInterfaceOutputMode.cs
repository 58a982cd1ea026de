using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 扩展接口输出模式，可通过DO输出信号表明当前模式
    /// </summary>
    public enum ExtendInterfaceOutputMode
    {
        /// <summary>
        /// 手动模式
        /// </summary>
        Manual,

        /// <summary>
        /// CPS模式
        /// </summary>
        CPSOutput,

        /// <summary>
        /// 负压泵模式
        /// </summary>
        VacuumPump,

        /// <summary>
        /// 正压泵模式
        /// </summary>
        PositiveSupply,

        /// <summary>
        /// 远程控制
        /// </summary>
        RemoteControl,

        /// <summary>
        /// 状态机
        /// </summary>
        Status,

        /// <summary>
        /// 开关机
        /// </summary>
        Switch,

        /// <summary>
        /// 窗口机
        /// </summary>
        Window,

        /// <summary>
        /// 往返控制
        /// </summary>
        ReciprocationControl,

        /// <summary>
        /// 气象
        /// </summary>
        Meteorology,
        // Used by the project's other parts; appended, so earlier values stay.
        Auto,
        CalibrationFinished,
        CalibrationOffset,
        CheckingSetUp,
        City,
        Constant,
        ElectricalMaster,
        HomeseatingedValveOutput,
        MakeSelectionOutput,
        MoveOutExpander,
        ReceiveFrDo,
        SetHigherPressureRange,
        SetLowerPressureRange,
    }
}
