/*
 * Corrects a pressure reading for the hydrostatic head over a given height, with density, gravity
 * and height kept in SI units. For a liquid, the head ρ·g·h is simply subtracted. For a gas, the
 * head is scaled by temperature, combined with the atmosphere for non-gauge readings, and
 * optionally offset by the atmospheric difference caused by the installation height, found through
 * a barometric altitude conversion. The instance path needs a ProcessFunctionOption_Pressure on
 * each Execute call and remembers how much it removed. The static forward and reverse calculations
 * undo each other and need no instance.
 */
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{ 
    /// <summary>
    /// 高度修正类
    /// </summary>
    public class HeightCorrection : ProcessFunction
    {
        #region 私有常量
        /// <summary>
        /// 标准状态下的大气压（国际通用标准--标准海平面大气压）kPa (101.325 kPa == 760 mmHg == 101325 Pa == 1 atm)mmHg=0.933649A+2.352494,式中A为大气压，单位kPa，mmHg
        /// </summary>
        public const Double ATM = 101.325;

        private const Double T0 = 288.15;   // ISO2533的海平面温度(K)
        private const Double L = -0.0065;   // 温度递减率
        private const Double g0 = 9.80665;  // 标准重力加速度
        private const Double R = 287.05287; // 干空气摩尔气体常数
        #endregion

        #region 公共属性
        /// <summary>
        /// 获取或设置配置
        /// </summary>
        public HeightCorrectionConfig Config { get; set; } = new HeightCorrectionConfig();
        #endregion

        #region 私有字段
        /// <summary>
        /// 密度(kg/m3)
        /// </summary>
        private Double _Density = Double.NaN;

        /// <summary>
        /// 重力加速度(m/s2)
        /// </summary>
        private Double _Gravity = Double.NaN;

        /// <summary>
        /// 高度(m)
        /// </summary>
        private Double _Height = Double.NaN;

        /// <summary>
        /// 介质温度值 ℃
        /// </summary>
        private Double _TemperatureValue = Double.NaN;

        /// <summary>
        /// 是否理想气体
        /// </summary>
        private Boolean _IsIdealGas = true;

        /// <summary>
        /// 计算出的校正值(正值)
        /// </summary>
        private Double _CorrectionValue = Double.NaN;
        #endregion

        #region 构造函数
        /// <summary>
        /// 高度修正类构造函数
        /// </summary>
        public HeightCorrection(TVar targetVar, Unit unit)
            : base(targetVar, unit, true)
        {
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 清除
        /// </summary>
        protected override void Clear()
        {
            // Only the remembered correction is reset; the configured density, gravity, height and
            // temperature stay.
            _CorrectionValue = Double.NaN;
            base.Clear();
        }

        /// <summary>
        /// 处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected override Double GetProcessedValue(Double value, ProcessFunctionOptionBase option)
        {
            if(Double.IsNaN(value)) return value;
            // Missing configuration, or an option that is null or not the pressure type, yields
            // NaN instead of passing the value through.
            if (Double.IsNaN(_Density) || Double.IsNaN(_Gravity) || Double.IsNaN(_Height)) return Double.NaN;
            if (option == null || !(option is ProcessFunctionOption_Pressure)) return Double.NaN;
            var pressureOption = (ProcessFunctionOption_Pressure)option;

            var temperature_C = _TemperatureValue;
            // A temperature in the option overrides the configured one. A NaN option keeps the
            // configured value, and if both are NaN the gas path uses a temperature factor of 1.
            if (!Double.IsNaN(pressureOption.TemperatureValue_C)) temperature_C = pressureOption.TemperatureValue_C;

            // The config stores whether the medium is an ideal gas, while the calculation asks
            // whether it is a liquid, hence the negation.
            Double correctionValue = CalculateHeightCorrection(!_IsIdealGas,
                pressureOption.PressureType,
                value,
                _Density,
                _Gravity,
                _Height,
                temperature_C,
                pressureOption.Atmosphere_kPa,
                pressureOption.IsRefATMCorrectionEnable);

            // Stores the amount removed, which is positive when the reading was reduced. Example
            // for a liquid: a value of 200 kPa with a head of 0.981 kPa returns 199.019 and stores
            // 0.981.
            _CorrectionValue = value - correctionValue;

            return correctionValue;
        }        
        #endregion

        #region 公共方法
        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="density">密度(kg/m3)</param>
        /// <param name="gravity">重力加速度(m/s2)</param>
        /// <param name="height">高度(m)</param>
        /// <param name="isIdealGas">是否理想气体</param>
        /// <param name="temperatureValue">介质温度值 ℃</param>
        public void SetConfig(Double density,
            Double gravity,
            Double height,
            Boolean isIdealGas,
            Double temperatureValue = Double.NaN)
        {
            Boolean isConfigChanged = false;

            // Any of the five settings differing clears the stored correction; identical settings
            // keep it.
            if (!XMath.IsEqual(_Density, density)) isConfigChanged = true;
            if (!XMath.IsEqual(_Gravity, gravity)) isConfigChanged = true;
            if (!XMath.IsEqual(_Height, height)) isConfigChanged = true;
            if (!XMath.IsEqual(_TemperatureValue, temperatureValue)) isConfigChanged = true;
            if (_IsIdealGas != isIdealGas) isConfigChanged = true;

            _Density = density;
            _Gravity = gravity;
            _Height = height;
            _TemperatureValue = temperatureValue;
            _IsIdealGas = isIdealGas;

            if (isConfigChanged)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="config">配置数据结构</param>
        /// <param name="isIdealGas">是否理想气体</param>
        public void SetConfig(HeightCorrectionConfig config, Boolean isIdealGas)
        {
            Config = config;

            this.Enable = config.Enable;

            // Density, gravity and height are converted from the config's unit system to SI, and
            // temperature to °C. isIdealGas comes from the caller, not from the config.
            var density = UnitsConverter.ToDensity(config.Density, config.UnitsType, UnitsType.SI);
            var gravity = UnitsConverter.ToGravity(config.Gravity, config.UnitsType, UnitsType.SI);
            var height = UnitsConverter.ToHeight(config.Height, config.UnitsType, UnitsType.SI);
            var temperatureValue = Units.Convert(config.TemperatureValue, config.TemperatureUnit, (Unit)TemperatureUnit.C);

            this.SetConfig(density, gravity, height, isIdealGas, temperatureValue);
        }

        /// <summary>
        /// 获取计算出的校正值
        /// </summary>
        /// <returns></returns>
        public Double GetCorrectionValue()
        {
            return _CorrectionValue;
        }
        #endregion

        #region 公共静态方法
        /// <summary>
        /// 计算高度修正值
        /// </summary>
        /// <param name="isLiquid">true: 对液体介质进行修正, false： 对气体介质进行修正</param>
        /// <param name="pType">压力类型</param>
        /// <param name="value_kPa">输入值</param>
        /// <param name="density">密度(kg/m3)</param>
        /// <param name="gravity">重力加速度(m/s2) </param>
        /// <param name="height">高度(m) </param>
        /// <param name="temperatureValue_C">介质温度值(℃)</param>
        /// <param name="atmosphere_kPa">当前大气压(kPa)</param>
        /// <returns>计算后的修正值</returns>
        public static Double CalculateHeightCorrection(Boolean isLiquid,
            PressureType pType,
            Double value_kPa,
            Double density,
            Double gravity,
            Double height,
            Double temperatureValue_C,
            Double atmosphere_kPa,
            Boolean isRefATMCorrectionEnable)
        {
            // A NaN reading, density, gravity or height gives NaN. Temperature may be NaN and is
            // handled in GetHeightCorrectionParameter.
            if (double.IsNaN(value_kPa) || double.IsNaN(density) || double.IsNaN(gravity))
                return Double.NaN;
            if (double.IsNaN(height)) { return Double.NaN; }

            (Double pKPa, Double t, Double vpKPa, Double diffpKPa) = GetHeightCorrectionParameter(isLiquid, pType, density, gravity, height, temperatureValue_C, atmosphere_kPa, isRefATMCorrectionEnable);
            if (!isLiquid)
            {
                // For a gas, the reading is scaled by (ATM − t) / ATM, the atmosphere term is
                // removed and the installation offset is added. Example, gauge with t = 0.981 and
                // no offset: 50 kPa becomes 50 × 100.344 / 101.325 ≈ 49.52.
                return ((ATM - t) * value_kPa - vpKPa) / ATM + diffpKPa;
            }
            else
            {
                // For a liquid, only the head pKPa is subtracted; the gas terms are NaN and are
                // not used here.
                return value_kPa - pKPa;
            }
        }

        /// <summary>
        /// 反向计算高度修正值
        /// </summary>
        /// <param name="isLiquid">true: 对液体介质进行修正, false： 对气体介质进行修正</param>
        /// <param name="pType">压力类型</param>
        /// <param name="value_kPa">输入值</param>
        /// <param name="density">密度(kg/m3)</param>
        /// <param name="gravity">重力加速度(m/s2) </param>
        /// <param name="height">高度(m) </param>
        /// <param name="temperatureValue_C">介质温度值(℃)</param>
        /// <param name="atmosphere_kPa">当前大气压(kPa)</param>
        /// <returns>计算后的修正值</returns>
        public static Double CalculateReverseHeightCorrection(Boolean isLiquid,
            PressureType pType,
            Double value_kPa,
            Double density,
            Double gravity,
            Double height,
            Double temperatureValue_C,
            Double atmosphere_kPa,
            Boolean isRefATMCorrectionEnable)
        {
            if (double.IsNaN(value_kPa) || double.IsNaN(density) || double.IsNaN(gravity))
                return Double.NaN;
            if (double.IsNaN(height)) { return Double.NaN; }

            (Double pKPa, Double t, Double vpKPa, Double diffpKPa) = GetHeightCorrectionParameter(isLiquid, pType, density, gravity, height, temperatureValue_C, atmosphere_kPa, isRefATMCorrectionEnable);
            if (!isLiquid)
            {
                // Solves the gas formula of CalculateHeightCorrection for the original reading.
                // Feeding a corrected value back with the same parameters returns the input; for
                // example, 49.52 goes back to about 50.
                return ((value_kPa - diffpKPa) * ATM + vpKPa) / (ATM - t);
            }
            else
            {
                // For a liquid, the head is added back.
                return value_kPa + pKPa;
            }
        }

        /// <summary>
        /// 获取高度修正参数
        /// </summary>
        /// <param name="isLiquid"></param>
        /// <param name="density"></param>
        /// <param name="gravity"></param>
        /// <param name="height"></param>
        /// <param name="temperatureValue_C"></param>
        /// <returns></returns>
        private static (Double pKPa, Double t, Double vpKPa, Double diffpKPa) 
            GetHeightCorrectionParameter(Boolean isLiquid,
            PressureType pType,
            Double density,
            Double gravity,
            Double height,
            Double temperatureValue_C,
            Double atmosphere_kPa,
            Boolean isRefATMCorrectionEnable)
        {
            // The SI height is in cm (UnitsConverter.ToSIHeight turns inches into cm), so 0.01 takes
            // it to m and 0.001 takes Pa to kPa. Example: 1000 kg/m³, 9.80665 m/s², 10 cm gives 0.981 kPa.
            Double pKPa = density * gravity * height * 0.01 * 0.001;
            // These stay NaN for liquids, so they are meaningful only on the gas path.
            Double t = Double.NaN;
            Double vpKPa = Double.NaN;
            Double diffpKPa = Double.NaN;
            if (!isLiquid)
            {
                // The head is scaled by 273.15 / (273.15 + T); with T = 20 °C the factor is about
                // 0.932. Without a temperature, the factor stays 1.
                Double tempT = 1;
                if (!Double.IsNaN(temperatureValue_C))
                    tempT = 273.15 / (273.15 + temperatureValue_C);
                t = pKPa * tempT;
                vpKPa = 0;
                // Gauge readings leave vpKPa at 0. Other types scale the current atmosphere by t,
                // and a NaN atmosphere then makes the gas result NaN.
                if (pType != PressureType.Gauge)
                {
                    vpKPa = atmosphere_kPa * t;
                }
                diffpKPa = 0;
                // A NaN difference falls back to 0, so only the temperature-scaled head and
                // atmosphere terms remain.
                if (isRefATMCorrectionEnable)
                {
                    diffpKPa = GetDiffPressure_kPa(height, atmosphere_kPa, gravity);
                    if (Double.IsNaN(diffpKPa))
                    {
                        diffpKPa = 0;
                    }
                }
            }

            return (pKPa, t, vpKPa, diffpKPa);
        }

        /// <summary>
        /// 计算出因安装高度不同引起的气压之差
        /// 当安装位置高时，气压低，当安装位置低时，气压高，此差值说明如下：
        ///  Mod1 安装处气压 - 大气压 = 结果 正数
        ///  Mod2 安装处气压 - 大气压 = 结果 负数
        /// </summary>
        /// <param name="height">测量高度（m），与海平面相比，如安装位置高为正值，安装位置底为负值</param>
        /// <param name="atmosphere_kPa">大气压kPa</param>
        /// <param name="gravity"></param>
        /// <returns></returns>
        public static Double GetDiffPressure_kPa(Double height, Double atmosphere_kPa, Double gravity)
        {
            // A zero, NaN or infinite height, atmosphere or gravity means no difference, so 0 is
            // returned.
            if (height == 0 || Double.IsNaN(height) || Double.IsInfinity(height)
             || atmosphere_kPa == 0 || Double.IsInfinity(atmosphere_kPa) || Double.IsNaN(atmosphere_kPa)
             || gravity == 0 || Double.IsInfinity(gravity) || Double.IsNaN(gravity)) return 0;

            // Converts the current atmosphere to an altitude, moves up by the installation height,
            // converts back and subtracts. The height is scaled by 0.01, as in
            // GetHeightCorrectionParameter, and adjusted by g0 / g. A positive height gives a
            // lower pressure above and therefore a positive result.
            Double currentAltitude = Atmosphere_kPaToHeight_m(atmosphere_kPa);
            Double atmosphere = Height_mToAtmosphere_kPa(currentAltitude + MeterToGpm(height * 0.01, gravity));
            return atmosphere_kPa - atmosphere;
        }

        /// <summary>
        /// 大气压换算为海面高度
        /// </summary>
        /// <param name="atmosphere_kPa">大气压 kPa</param>
        /// <returns>海平面高度 米</returns>
        private static Double Atmosphere_kPaToHeight_m(Double atmosphere_kPa)
        {
            // When atmosphere_kPa equals ATM the power is 1 and the altitude is 0; lower pressures
            // give positive altitudes. Height_mToAtmosphere_kPa uses reciprocal constants and
            // undoes this conversion.
            Double height_m = -44330.76923076923 * (Math.Pow(atmosphere_kPa / ATM, 0.1902631025885496) - 1);
            return height_m;
        }

        /// <summary>
        /// 海平面高度换算为大气压
        /// </summary>
        /// <param name="height_m">海平面高度 米</param>
        /// <returns></returns>
        private static Double Height_mToAtmosphere_kPa(Double height_m)
        {
            // At height 0 this returns ATM, and the pressure falls as height grows.
            Double atmosphere_kPa = ATM * Math.Pow(1 + -2.2557695644629534E-05 * (height_m), 5.255879812716677);
            return atmosphere_kPa;
        }

        /// <summary>
        /// 米转换为米压
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="g">重力加速度（m/s2）</param>
        /// <returns></returns>
        private static Double MeterToGpm(Double meter, Double g)
        {
            // With g equal to g0 the length is unchanged; weaker gravity gives a larger equivalent
            // height.
            Double result = meter * g0 / g;
            return result;
        }
        #endregion
    }
}
