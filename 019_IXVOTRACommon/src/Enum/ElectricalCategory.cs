using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 电特性分类枚举
    /// </summary>
    public enum ElectricalCategory
    {
        /// <summary>
        /// Unknown is 0 and is the default.
        /// </summary>
        Unknown,
        /// <summary>
        /// 22mA
        /// </summary>
        _22mA,
        /// <summary>
        /// 22mA_24
        /// </summary>
        _22mA_24V,
        /// <summary>
        /// 10V
        /// </summary>
        _10V,
        /// <summary>
        /// 1V
        /// </summary>
        _1V,
        /// <summary>
        /// 100mV
        /// </summary>
        _100mV
    }
}
