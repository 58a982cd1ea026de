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
        _100mV,
        /// <summary>
        /// 四通道类型Ⅱ (ElectricalConfig default)
        /// </summary>
        四通道类型Ⅱ,
        // Used by the project's other parts; appended, so earlier values stay.
        Auto,
        None,
        Current,
        Voltage,
        Resistance,
        CC22mA,
        CV22mA,
        CV1V,
        CV20V,
        NoneSensor,
        Lic_30mA,
        Stc_100mA,
        Stc_10V,
        Stc_2mA,
        _0_10V,
        _0_20mA,
        _1_5V,
        _4_20mA,
        内电加电压型,
        外电加电压型,
        外电加电控制器,
        外电加电流型,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        C22mA = _22mA,
        C22mA24V = _22mA_24V,
        C10V = _10V,
        C1V = _1V,
        C100mV = _100mV,
    }
}
