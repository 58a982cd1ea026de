using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 控制板运行状态枚举
    /// </summary>
    public enum ControllerRunningStatus
    {
        /// <summary>
        /// -1 keeps "unknown" apart from Measure, which is 0, the default value.
        /// </summary>
        Unkown = -1,
        Measure = 0,
        Control = 1,
        Vent = 2,
        /// <summary>
        /// 控制模块切换
        /// </summary>
        CtrlModuleChanging = 3,
        SwitchTest = 4 ,
        SupplyPressureModuleCalibration = 5 ,
        /// <summary>
        /// 阀门重新校准过程：上位机回零时，下位机设置为此状态
        /// </summary>
        CtrlValveCalibration = 6 ,
        Exhaust = 7,
        ManualControl = 8 ,
        /// <summary>
        /// 过程测试模式
        /// </summary>
        ProcessTest = 9 ,
        /// <summary>
        /// 负载扩展复位
        /// </summary>
        LoadExpanderReset = 255,
        /// <summary>
        /// 虚拟过程测试
        /// </summary>
        VirtualProcessTest = 256,
        // Used by the project's other parts; appended, so earlier values stay.
        Note = 10,
        Operate = 11,
        Alarm = 12,
        Scan = 13,
        Leak = 14,
        AutoTuning = 15,
        Invalid = 16,
        Diagnostic = 17,
        AccumulatorCheck = 18,
        CalibrationMeasure = 19,
        CalibrationPrepareMeasure = 20,
        ControlExhaust = 22,
        Error = 23,
        GaugAccumulatorTest = 24,
        Normal = 25,
        RemoteSelfTune = 27,
        Rest = 28,
        SINGLE_END = 29,
        SealedForcontrol = 30,
        SelfCalibration = 31,
        SetpointOutput = 32,
        Unchanged = 33,
        Up = 34,
        UpStarting = 35,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        Controling = Control,
        Venting = Vent,
    }
}
