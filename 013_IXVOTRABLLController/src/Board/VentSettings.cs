/*
 * Vent target pressure and slew rate for a vent command, built from defaults, explicit values or a
 * ControlOption; SetToVent in ControlCommandsExtensions casts both to float before sending them.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Board
{
    public class VentSettings
    {
        public double InternalVentPressure_kPa { get; private set; }
        public SlewRateOption VentSlewRateOption { get; private set; }

        /// <summary>
        /// 默认放空参数.
        /// </summary>
        public VentSettings()
        {
            // Default vent target of 100.0 kPa with a newly created slew rate option.
            InternalVentPressure_kPa = 100.0;
            VentSlewRateOption = new SlewRateOption();
        }

        public VentSettings(double internalVentPressure_kPa, SlewRateOption ventSlewRateOption)
        {
            InternalVentPressure_kPa = internalVentPressure_kPa;
            VentSlewRateOption = ventSlewRateOption;
        }

        /// <summary>
        /// 控制参数构造
        /// </summary>
        /// <param name="ctrlOption"></param>
        public VentSettings(ControlOption ctrlOption)
        {
            InternalVentPressure_kPa = ctrlOption.AutoVentPressurekPa;
            VentSlewRateOption = ctrlOption.VentSlewRateOption;
        }

        /// <summary>
        /// 创建内部放空参数: 使用控制参数的放空压力, 放空速率取最大速率.
        /// </summary>
        /// <param name="ctrlOption"></param>
        /// <returns></returns>
        public static VentSettings CreateVentSettingsForInternalVent(ControlOption ctrlOption)
        {
            // The custom rate is set to the maximum on the object returned by Clone, while the
            // vent pressure still comes from AutoVentPressurekPa.
            var newSConfig = ctrlOption.VentSlewRateOption.Clone();
            newSConfig.CustomSlewRate_kPa_sec = newSConfig.MaxSlewRate_kPa_sec;
            return new VentSettings(ctrlOption.AutoVentPressurekPa, newSConfig);
        }
    }
}
