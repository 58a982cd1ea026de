using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 控制速度模式
    /// </summary>
    public enum ControlWorkingPattern
    {
        /// <summary>
        /// Fast is 0 and therefore the default pattern.
        /// </summary>
        Fast,
        Standard,
        Custom,
        // 027 (UI) spellings used as case labels.
        HighSpeed = Fast,
        HighSpeedTrigerMode = Fast,
        HighSpeedControlMode = Fast,
        StandardControlMode = Standard,
        CustomMode = Custom,
        CustomControlMode = Custom,
    }
}
