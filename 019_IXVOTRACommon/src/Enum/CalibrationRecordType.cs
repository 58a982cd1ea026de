/*
 * Implicit values run from 0 to 2, so Module is the default value.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 模块校准记录类型
    /// </summary>
    public enum CalibrationRecordType
    {
        Module ,
        PressureSource ,
        SelfCalibration
    }
}
