using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Unknow is 0, so an unset value reads as no application chosen.
    /// </summary>
    public enum AppName
    {
        /// <summary>
        /// 未确定
        /// </summary>
        Unknow,

        /// <summary>
        /// 气压单位换算
        /// </summary>
        PressureUnitConversion ,

        /// <summary>
        /// 压力切换
        /// </summary>
        PressureSwitch,

        /// <summary>
        /// 空气密封性
        /// </summary>
        PressureLeak,

        /// <summary>
        /// 自动步进
        /// </summary>
        AutoStep,

        /// <summary>
        /// 综合误差测试
        /// </summary>
        CompositeErrorCalculation,

        /// <summary>
        /// 程控公式输入
        /// </summary>
        Programming,

        /// <summary>
        /// 气压微调
        /// </summary>
        PressureFineTune,
    }
}
