namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 程序项
    /// </summary>
    public enum ProcessItem
    {
        /// <summary>
        /// CAL 过程(自动标定)
        /// </summary>
        CalibrationAuto,
        /// <summary>
        /// 气源模块校准 (气源自动开关)
        /// </summary>
        CalibrationSourceModule,

        /// <summary>
        /// 排气过程
        /// </summary>
        Exhaust,
        // Used by the project's other parts; appended, so earlier values stay.
        AutoTune,
        SensorCalibration,
        Flow,
        Yoke,
        // 027 (UI) spellings used as case labels.
        ValvesSelfCalibration = CalibrationAuto,
        LiquidSourceModuleCalibration = CalibrationSourceModule,
        SystemPressureRelief = Exhaust,
    }
}
