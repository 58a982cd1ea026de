/*
 * Carries per-call context into Execute. The base class holds nothing; the pressure subtype
 * supplies the pressure type, the medium temperature, the atmosphere, and whether the
 * installation-height atmosphere offset applies. HeightCorrection accepts only the pressure
 * subtype.
 */
using Obdalio.Core;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 通用选项基类
    /// </summary>
    public class ProcessFunctionOptionBase
    {
        /// <summary>
        /// 通用选项基类构造函数
        /// </summary>
        public ProcessFunctionOptionBase() { }
    }

    /// <summary>
    /// 压力选项基类
    /// </summary>
    public class ProcessFunctionOption_Pressure : ProcessFunctionOptionBase
    {
        /// <summary>
        /// 压力值类型
        /// </summary>
        public PressureType PressureType { get; set; } = PressureType.Absolute;

        /// <summary>
        /// 介质温度值(℃)
        /// </summary>
        public Double TemperatureValue_C { get; set; } = Double.NaN;

        /// <summary>
        /// 当前大气压(kPa)
        /// </summary>
        public Double Atmosphere_kPa { get; set; } = Double.NaN;

        /// <summary>
        ///是否启用当前安装位置引入的大气压误差修正
        /// </summary>
        public Boolean IsRefATMCorrectionEnable { get; set; } = true;

        /// <summary>
        /// 压力选项基类构造函数
        /// </summary>
        public ProcessFunctionOption_Pressure(PressureType pressureType, 
            Double temperatureValue_C,
            Double atmosphere_kPa,
            Boolean isRefATMCorrectionEnable)
        {
            // A NaN temperature lets HeightCorrection fall back to its configured value; a NaN
            // atmosphere makes its non-gauge gas correction NaN.
            PressureType = pressureType;
            TemperatureValue_C = temperatureValue_C;
            Atmosphere_kPa = atmosphere_kPa;
            IsRefATMCorrectionEnable = isRefATMCorrectionEnable;
        }
    }
}
