using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 电特性模块校准通道类型枚举
    /// </summary>
    public enum ElectricalCalibrationChannelType
    {
        /// <summary>
        /// 1V通道
        /// </summary>
        _1V,

        /// <summary>
        /// 10V通道
        /// </summary>
        _10V,

        /// <summary>
        /// 22mA通道
        /// </summary>
        _22mA,
    }
}
