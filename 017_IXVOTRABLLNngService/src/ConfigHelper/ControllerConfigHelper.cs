/*
 * Moves controller settings between persisted configuration and the live controller. Load methods
 * read the manufacturer config (MfrConfigManager) and the user config (UserConfigManager). They
 * clamp or override values against the per-board-category special config from
 * GetSpecialBoardFeatureConfig, then push the results into Controller.Feature, into a cloned
 * ControlOption applied through SetControlOption, and into board commands. Save methods copy the
 * live state back into config objects and write them. All methods share the static
 * ServiceManager.Controller, read through the Controller property, and call order matters:
 * LoadRangeSelectionConfig branches on the RangeSelectionMode that LoadControlOptionConfig puts
 * into the option it applies.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Config.Controller;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.Platform;
using System;
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Log;
using Obdalio.Platform.Aaeon;
using Obdalio.Business.PressureModule;
using System.Linq;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// 控制板配置帮助类
    /// </summary>
    internal class ControllerConfigHelper
    {

        /// <summary>
        /// 获取控制板对象
        /// </summary>
        private static IXVOTRA.BLL.Controller.BaseController Controller => ServiceManager.Controller;

        /// <summary>
        /// 加载控制板公共配置
        /// 不能放在控制板初始化时
        /// </summary>
        internal static void LoadCommonBoardFeatureConfig()
        {
            // The same config object is written back further down once the board reports its
            // range. Fields not touched here are saved exactly as they were read.
            CommonBoardFeatureConfig commonBoardFeatureConfig = MfrConfigManager.GetCommonBoardFeatureConfig();


            // A liquid board that reports its pressure range sets the medium from the reported
            // model type: 1 means gas, anything else liquid. Gas boards, or a failed range query,
            // use the configured medium. The out values are reassigned by the second range query
            // below.
            if (Controller.Board.IsLiquidControl && Controller.Board.GetControllerPressureRange(out float pv_p, out float pv_n, out byte modelType))
            {
                if (modelType == 1) Controller.Feature.Medium = PressureMedium.Gas;
                else Controller.Feature.Medium = PressureMedium.Liquid;
            }
            else
            {
                Controller.Feature.Medium = commonBoardFeatureConfig.Medium;
            }
            // The medium change is made on a clone and applied as a whole through
            // SetControlOption. A liquid board also receives the new parameters by command before
            // the option is set on the controller.
            ControlOption controlOption = Controller.ControlOption.Clone();
            controlOption.PressureMedium = Controller.Feature.Medium;
            if (Controller.Board.IsLiquidControl) LiquidControlBoard.Commands.SetControlParameters(new LiquidControlSettingParameters(controlOption));
            Controller.SetControlOption(controlOption, false);

            // Enabling the door check initializes FrontDoorManager with the controller and
            // disabling uninitializes it, so reloading with a changed flag switches the manager
            // state.
            Controller.Feature.FrontDoor_OpenWaitingTimeSeconds = commonBoardFeatureConfig.FrontDoor_OpenWaitingTimeSeconds;
            Controller.Feature.FrontDoor_CheckEnable = commonBoardFeatureConfig.CheckFrontDoorEnable;
            if (Controller.Feature.FrontDoor_CheckEnable)
            {
                FrontDoorManager.Instance.Initialize(ServiceManager.Controller);
            }
            else
            {
                FrontDoorManager.Instance.Uninitialize();
            }
            // These two values live in InterfaceManager and ExtendInterfaceService rather than in
            // Controller.Feature, and SaveCommonBoardFeatureConfig reads them back from those
            // places.
            InterfaceManager.DrvLowpowerPWM = commonBoardFeatureConfig.DRVLowPowerPWM;
            IXVOTRA.BLL.ExtInterface.ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable = commonBoardFeatureConfig.CPSAutoCheckEnable;
            Obdalio.Log.LogHelper.Info($"Load boardFeature config CPSAutomaticCheckingEnable{commonBoardFeatureConfig.CPSAutoCheckEnable}");
            // Unit and pressure type are set before the range block because
            // CalculateControlPressure*_kPa_Abs later reads them, together with the bounds, from
            // Controller.Feature.
            Controller.Feature.NominalControlPressureUnit = commonBoardFeatureConfig.NominalControlPressureUnit;
            Controller.Feature.NominalControlPressurePType = commonBoardFeatureConfig.NominalControlPressurePType;

            byte controlModuleId;
            // A board-reported range, given in kPa with type P, overrides the stored one. pv_p
            // becomes the lower bound and pv_n the upper. Both are converted into the configured
            // unit and type, trimmed to 7 digits, and written back to the manufacturer config so
            // the stored file follows the hardware.
            if (ServiceManager.Controller.Board.GetControllerPressureRange(out pv_p, out pv_n, out controlModuleId))
            {
                double dbNominalControlPressureLower = CommonMethod.ConvertPValueByPUnitAndPType(pv_p, PressureUnit.kPa, PressureType.P, commonBoardFeatureConfig.NominalControlPressureUnit, commonBoardFeatureConfig.NominalControlPressurePType, 100.0);
                double dbNominalControlPressureUpper = CommonMethod.ConvertPValueByPUnitAndPType(pv_n, PressureUnit.kPa, PressureType.P, commonBoardFeatureConfig.NominalControlPressureUnit, commonBoardFeatureConfig.NominalControlPressurePType, 100.0);

                const int RETAIN_DIGITS = 7;
                Controller.Feature.NominalControlPressureLower = CommonMethod.ConvertDoubleTrim(dbNominalControlPressureLower, RETAIN_DIGITS);
                Controller.Feature.NominalControlPressureUpper = CommonMethod.ConvertDoubleTrim(dbNominalControlPressureUpper, RETAIN_DIGITS);

                commonBoardFeatureConfig.NominalControlPressureLower = Controller.Feature.NominalControlPressureLower;
                commonBoardFeatureConfig.NominalControlPressureUpper = Controller.Feature.NominalControlPressureUpper;

                MfrConfigManager.SetCommonBoardFeatureConfig(commonBoardFeatureConfig);
            }
            else
            {
                // Without a board report the stored bounds are used, trimmed to the same 7 digits
                // as the reported path.
                Controller.Feature.NominalControlPressureLower = CommonMethod.ConvertDoubleTrim(commonBoardFeatureConfig.NominalControlPressureLower, 7);
                Controller.Feature.NominalControlPressureUpper = CommonMethod.ConvertDoubleTrim(commonBoardFeatureConfig.NominalControlPressureUpper, 7);
            }

            // This must run after the nominal bounds above are set, because both calculations read
            // them from Controller.Feature and fall back to the special config limits only when
            // they are unusable.
            Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs = CalculateControlPressureLower_kPa_Abs();
            Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs = CalculateControlPressureUpper_kPa_Abs();

            // Supply-source limits are copied straight from the special config for the current
            // board category, without clamping.
            SpecialBoardFeatureConfig sbfc = GetSpecialBoardFeatureConfig();
            Controller.Feature.SupplySourceUpperLimit_kPa = sbfc.SupplySourceUpperLimit_kPa;
            Controller.Feature.SupplySourceTestUpperLimit_kPa = sbfc.SupplySourceTestUpperLimit_kPa;

            // The setpoint limit option is edited on a clone and assigned back onto the current
            // ControlOption, not through SetControlOption. The lower limit is fixed at -110 kPa
            // and the upper is the absolute supply upper bound minus 100 kPa, so 2100 kPa abs
            // gives 2000.
            var sl = Controller.ControlOption.SetpointLimits.Option.Clone();
            sl.LowerLimit_kPa = -110.0;
            sl.UpperLimit_kPa = Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs - 100.0;
            Controller.ControlOption.SetpointLimits.Option = sl;

            Controller.Board.SetDeadBandSelfAdaptiveEnable(commonBoardFeatureConfig.DeadBandSelfAdaptiveEnable);

            // 获取硬件版本号判断是否支持电子排气阀快速排气功能
            Controller.Feature.IsSupportElectronicDecompressorShootThrough = !Controller.Board.IsLiquidControl && (GasControlBoard.Instance.GasFeature.HardwareInfo.Major >= 5 && GasControlBoard.Instance.GasFeature.HardwareInfo.HasElecPressureRugulator);
            // The stored preference is copied into Feature either way, but the command is sent to
            // the board only when the hardware supports it.
            Controller.Feature.ElectronicDecompressorShootThrough = commonBoardFeatureConfig.ElectronicDecompressorShootThrough;
            if (Controller.Feature.IsSupportElectronicDecompressorShootThrough)
            {
                GasControlBoard.Commands.SetElectronicDecompressorShootThrough(Controller.Feature.ElectronicDecompressorShootThrough);
            }

            // The pump blocking current is kept in Feature for every board but sent, through the
            // gas board commands, only when the board category is IDP.
            Controller.Feature.PumpBlockingsCurrent = commonBoardFeatureConfig.PumpBlockingsCurrent;
            if (Controller.Board.Feature.BoardCategory == ControlBoardCategory.IDP)
            {
                GasControlBoard.Commands.SetPumpBlockingsCurrent(Controller.Feature.PumpBlockingsCurrent);
            }
        }

        /// <summary>
        /// 计算压控值的下限制
        /// </summary>
        /// <returns></returns>
        internal static double CalculateControlPressureLower_kPa_Abs()
        {
            // Returns the larger of two values: the nominal lower bound converted to absolute kPa,
            // and the special config's supply lower bound. If the nominal lower bound is NaN or
            // the unit is Empty, the start value double.MinValue stays, so the special config
            // value is returned.
            SpecialBoardFeatureConfig sbfc = GetSpecialBoardFeatureConfig();
            double tempminControlPressure = double.MinValue;
            if (!double.IsNaN(Controller.Feature.NominalControlPressureLower) && (Unit)Controller.Feature.NominalControlPressureUnit != Obdalio.Core.Unit.Empty)
            {
                // Type P values are converted as they are. Any other type gets 100 kPa added to
                // reach absolute, so -50 kPa of another type becomes 50 kPa abs.
                if (Controller.Feature.NominalControlPressurePType == PressureType.P)
                    tempminControlPressure = Controller.Board.UnitConvertToKPa(Controller.Feature.NominalControlPressureLower, (Unit)Controller.Feature.NominalControlPressureUnit);
                else
                    tempminControlPressure = Controller.Board.UnitConvertToKPa(Controller.Feature.NominalControlPressureLower, (Unit)Controller.Feature.NominalControlPressureUnit) + 100.0;
            }
            return XMath.IsGreater(tempminControlPressure, sbfc.PressureSupplyAbility_Lower_kPa_Abs) ? tempminControlPressure : sbfc.PressureSupplyAbility_Lower_kPa_Abs;
        }

        /// <summary>
        /// 计算压控值的上限制
        /// </summary>
        /// <returns></returns>
        internal static double CalculateControlPressureUpper_kPa_Abs()
        {
            // Mirrors the lower calculation but keeps the smaller value, starting from
            // double.MaxValue. A missing nominal upper bound therefore yields the special config's
            // supply upper bound.
            SpecialBoardFeatureConfig sbfc = GetSpecialBoardFeatureConfig();
            double tempmaxControlPressure = double.MaxValue;
            if (!double.IsNaN(Controller.Feature.NominalControlPressureUpper) && (Unit)Controller.Feature.NominalControlPressureUnit != Obdalio.Core.Unit.Empty)
            {
                if (Controller.Feature.NominalControlPressurePType == PressureType.P)
                    tempmaxControlPressure = Controller.Board.UnitConvertToKPa(Controller.Feature.NominalControlPressureUpper, (Unit)Controller.Feature.NominalControlPressureUnit);
                else
                    tempmaxControlPressure = Controller.Board.UnitConvertToKPa(Controller.Feature.NominalControlPressureUpper, (Unit)Controller.Feature.NominalControlPressureUnit) + 100.0;
            }
            double ret = XMath.IsLess(tempmaxControlPressure, sbfc.PressureSupplyAbility_Upper_kPa_Abs) ? tempmaxControlPressure : sbfc.PressureSupplyAbility_Upper_kPa_Abs;
            // 去掉大气压100 余量 = 控制器上限绝压 *5%，最大为 0-1000， 最终值增加100
            double minus = ret - 100.0;
            // The margin is 5% of the gauge part, capped at 1000 kPa. ret 700 gives 600 + 30,
            // returning 730. ret 30100 gives 30000, whose 5% is 1500, so 1000 is added and 31100
            // returned. Math.Abs keeps the margin positive for a negative gauge part: ret 60 gives
            // -40 + 2 = -38 and returns 62.
            if (minus * 0.05 > 1000)
            {
                minus = minus + 1000;
            }
            else
            {
                minus = minus + Math.Abs(minus) * 0.05;
            }
            return minus + 100.0;
        }

        /// <summary>
        /// 保存控制板公共配置
        /// </summary>
        internal static void SaveCommonBoardFeatureConfig()
        {
            // Read-modify-write of the manufacturer config. Each field set here is one that
            // LoadCommonBoardFeatureConfig reads, and fields not listed keep their stored values.
            CommonBoardFeatureConfig commonBoardFeatureConfig = MfrConfigManager.GetCommonBoardFeatureConfig();

            commonBoardFeatureConfig.Medium = Controller.Feature.Medium;
            commonBoardFeatureConfig.CheckFrontDoorEnable = Controller.Feature.FrontDoor_CheckEnable;
            commonBoardFeatureConfig.NominalControlPressureLower = Controller.Feature.NominalControlPressureLower;
            commonBoardFeatureConfig.NominalControlPressureUpper = Controller.Feature.NominalControlPressureUpper;
            commonBoardFeatureConfig.NominalControlPressureUnit = Controller.Feature.NominalControlPressureUnit;
            commonBoardFeatureConfig.NominalControlPressurePType = Controller.Feature.NominalControlPressurePType;
            commonBoardFeatureConfig.FrontDoor_OpenWaitingTimeSeconds = Controller.Feature.FrontDoor_OpenWaitingTimeSeconds;
            commonBoardFeatureConfig.DRVLowPowerPWM = InterfaceManager.DrvLowpowerPWM;
            commonBoardFeatureConfig.CPSAutoCheckEnable = IXVOTRA.BLL.ExtInterface.ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable;
            commonBoardFeatureConfig.DeadBandSelfAdaptiveEnable = Controller.Feature.DeadBandSelfAdaptiveEnable;
            commonBoardFeatureConfig.ElectronicDecompressorShootThrough = Controller.Feature.ElectronicDecompressorShootThrough;
            commonBoardFeatureConfig.PumpBlockingsCurrent = Controller.Feature.PumpBlockingsCurrent;

            MfrConfigManager.SetCommonBoardFeatureConfig(commonBoardFeatureConfig);
        }

        /// <summary>
        /// 获取控制板特殊配置
        /// </summary>
        ///<returns>控制板特殊配置</returns>
        internal static SpecialBoardFeatureConfig GetSpecialBoardFeatureConfig()
        {
            // The eight named categories each have their own getter, and any other category gets
            // the default config. SaveSpecialBoardFealtConfig uses the same mapping as file names,
            // so the two switches must stay aligned.
            SpecialBoardFeatureConfig SpecialBoardFeaturecConfig = null;
            switch (Controller.Board.Feature.BoardCategory)
            {
                case ControlBoardCategory.HHP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetHHP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.HP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetHP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.MP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetMP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.IDP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetIDP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.DP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetDP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.LP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetLP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.HPL:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetHPL_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.BP:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetBP_BoardFeatureConfig();
                    break;
                default:
                    SpecialBoardFeaturecConfig = MfrConfigManager.GetDefault_BoardFealtConfig();
                    break;
            }

            return SpecialBoardFeaturecConfig;
        }

        /// <summary>
        /// 保存指定控制板类型的配置
        /// </summary>
        /// <param name="config">配置信息</param>
        internal static void SaveSpecialBoardFealtConfig(SpecialBoardFeatureConfig config)
        {
            // Uses the same category mapping as GetSpecialBoardFeatureConfig, so a config read for
            // a category is written back to the same file.
            switch (Controller.Board.Feature.BoardCategory)
            {
                case ControlBoardCategory.HHP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.HHP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.HP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.HP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.MP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.MP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.IDP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.IDP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.DP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.DP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.LP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.LP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.HPL:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.HPL_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.BP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.BP_BoardFeatureConfig, config);
                    break;
                default:
                    MfrConfigManager.SetSpecialBoardFealtConfig(ConfigFileName.Default_BoardFeatureConfig, config);
                    break;
            }
        }

        /// <summary>
        /// Builds a full ControlOption from the user configs on a clone of the current one. It
        /// clamps rates and stability to the category's special config, applies the mode overrides,
        /// and applies everything in one SetControlOption call at the end. Height correction, tare
        /// and the PM filter are sent to the board directly while the clone is being built.
        /// </summary>
        internal static void LoadControlOptionConfig()
        {
            ControlOption controlOption = Controller.ControlOption.Clone();

            ControllerConfig controllerConfig = UserConfigManager.GetControllerConfig();
            SpecialBoardFeatureConfig specialBoardFeatureConfig = GetSpecialBoardFeatureConfig();

            controlOption.PressureType = controllerConfig.PressureType;
            controlOption.IsAutoZero = controllerConfig.IsAutoZero;
            controlOption.AuxiliaryInfo = controllerConfig.AuxiliaryInfo;
            controlOption.ControllerMode = controllerConfig.ControllerMode;
            // On a gas board whose first internal module reports offline, a configured Base mode
            // is replaced by Manual on both the board and the option, while the stored config
            // keeps Base. If InternalModules[0] is null, the null-conditional comparison is false
            // and the configured mode is used.
            if (Controller.Board.IsLiquidControl == false && Controller?.Board?.InternalModules[0]?.IsOnline == false && controllerConfig.RangeSelectionMode == RangeSelectionMode.Base)
            {
                Controller.Board.RangeSelectionMode = RangeSelectionMode.Manual;
                controlOption.RangeSelectionMode = RangeSelectionMode.Manual;
            }
            else
            {
                Controller.Board.RangeSelectionMode = controllerConfig.RangeSelectionMode;
                controlOption.RangeSelectionMode = controllerConfig.RangeSelectionMode;
            }
            // Filter values are stored on the board properties and then sent in one SetPMFilter
            // call. SaveControllerConfig reads them back from those properties.
            Controller.Board.PMFilterEnable = controllerConfig.PMFilterEnable;
            Controller.Board.PMFilterSeconds = controllerConfig.PMFilterSeconds;
            ServiceManager.Controller.Board.SetPMFilter(Controller.Board.PMFilterEnable, Controller.Board.PMFilterSeconds);
            controlOption.OilZeroReturnerLimitPressurekPa = controllerConfig.OilZeroReturnerLimitPressurekPa;
            controlOption.WaterZeroReturnerLimitPressurekPa = controllerConfig.WaterZeroReturnerLimitPressurekPa;
            controlOption.SetPointStrategy = controllerConfig.SetPointStrategy;
            // The fixed atmospheric pressure is clamped to 60..120 kPa abs before float
            // conversion, so 130 becomes 120 and 50 becomes 60.
            double fixedValue = controllerConfig.FixedATMPV_kPa_Abs;
            if (fixedValue > 120)
            {
                fixedValue = 120;
            }
            if (fixedValue < 60)
            {
                fixedValue = 60;
            }
            controlOption.FixedATMPV_kPa_Abs = XConvert.ConvertToFloat(fixedValue);
            controlOption.MuteControlEnable = controllerConfig.MuteControlEnable;
            controlOption.ZeroPointCtrlStrategy = controllerConfig.ZeroPointCtrlStrategy;
            controlOption.AutoVentPressurekPa = controllerConfig.VentPressure_kPa;

            //控制器斜率配置
            {
                // The user slew rate is clamped to the category's control-rate bounds, lower first
                // and then upper, so if the bounds cross, the upper wins. SlewRateType 0 passes
                // true as the maximum-rate flag, matching SaveSlewRateConfig. MaxSlewRate is
                // always the category upper bound.
                SlewRateConfig slewRateConfig = UserConfigManager.GetControllerSlewRateConfig();
                double v = slewRateConfig.SlewRatekPaPerSeconds;
                if (v < specialBoardFeatureConfig.ControlRateLower_kPaPreSecond) v = specialBoardFeatureConfig.ControlRateLower_kPaPreSecond;
                if (v > specialBoardFeatureConfig.ControlRateUpper_kPaPreSecond) v = specialBoardFeatureConfig.ControlRateUpper_kPaPreSecond;
                controlOption.ControlSlewRateOption.Set(slewRateConfig.SlewRateType == 0, v);
                controlOption.ControlSlewRateOption.MaxSlewRate_kPa_sec = specialBoardFeatureConfig.ControlRateUpper_kPaPreSecond;
            }

            //排气斜率配置
            {
                // Venting uses the same clamp with the vent bounds. The vent rate is not touched
                // by the Fast and Standard overrides below.
                SlewRateConfig slewRateConfig = UserConfigManager.GetVentSlewRateConfig();
                double v = slewRateConfig.SlewRatekPaPerSeconds;
                if (v < specialBoardFeatureConfig.VentRateLower_KPaPreSecond) v = specialBoardFeatureConfig.VentRateLower_KPaPreSecond;
                if (v > specialBoardFeatureConfig.VentRateUpper_KPaPreSecond) v = specialBoardFeatureConfig.VentRateUpper_KPaPreSecond;
                controlOption.VentSlewRateOption.Set(slewRateConfig.SlewRateType == 0, v);
                controlOption.VentSlewRateOption.MaxSlewRate_kPa_sec = specialBoardFeatureConfig.VentRateUpper_KPaPreSecond;
            }

            //控制器稳定性配置
            {
                StabilityConfig stabilityConfig = UserConfigManager.GetControllerStabilityConfig();
                controlOption.StabilityOption.IsStabilityValueInPercent = stabilityConfig.IsStabilityValueInPercent;
                controlOption.StabilityOption.StablilityToleranceByFSPercent = stabilityConfig.StabilityValueInPercent;
                // The stored value is converted to kPa from its unit. Below the lower bound it
                // becomes that bound plus 0.1 times ServiceManager.Controller.Decimals. The upper
                // check runs afterwards, so a raised value above the upper bound is cut down to
                // it.
                double stabilityKPa = Controller.Board.UnitConvertToKPa(stabilityConfig.StabilityValue, stabilityConfig.StabilityUnit as PressureUnit);
                if (stabilityKPa < specialBoardFeatureConfig.StabilityValueInSingleSideLower_kPa)
                {
                    // 控制大气压值单精度类型小数位数(最大小于0.1主CPU的步长)   
                    stabilityKPa = specialBoardFeatureConfig.StabilityValueInSingleSideLower_kPa + 0.1 * ServiceManager.Controller.Decimals;
                }
                if (stabilityKPa > specialBoardFeatureConfig.StabilityValueInSingleSideUpper_kPa)
                {
                    stabilityKPa = specialBoardFeatureConfig.StabilityValueInSingleSideUpper_kPa;
                }
                controlOption.StabilityOption.StablilityValuekPaInSingleSide = stabilityKPa;
                controlOption.StabilityOption.StabilityTimeSeconds = stabilityConfig.StabilityTimeSeconds;
            }

            //特殊情况处理：
            //	如果控制器工作在快速/标准模式，斜率和稳定性则采用产商限制值
            //	如果控制器工作在定制模式，则采用用户自定义值
            if (controlOption.ControllerMode == ControlWorkingPattern.Fast)
            {
                // These overrides run after the user values are loaded. Fast and Standard replace
                // the control slew rate with the category maximum and stability with the
                // category's percent and seconds, while the kPa stability value set above is left
                // unchanged.
                controlOption.ControlSlewRateOption.Set(true, specialBoardFeatureConfig.ControlRateUpper_kPaPreSecond);
                controlOption.StabilityOption.IsStabilityValueInPercent = true;
                controlOption.StabilityOption.StablilityToleranceByFSPercent = specialBoardFeatureConfig.FastModeStabilityInPercent;
                controlOption.StabilityOption.StabilityTimeSeconds = specialBoardFeatureConfig.FastModeStabilitySeconds;
            }
            else if (controlOption.ControllerMode == ControlWorkingPattern.Standard)
            {
                controlOption.ControlSlewRateOption.Set(true, specialBoardFeatureConfig.ControlRateUpper_kPaPreSecond);
                controlOption.StabilityOption.IsStabilityValueInPercent = true;
                controlOption.StabilityOption.StablilityToleranceByFSPercent = specialBoardFeatureConfig.StandardModeStabilityInPercent;
                controlOption.StabilityOption.StabilityTimeSeconds = specialBoardFeatureConfig.StandardModeStablilitySeconds;
            }

            //控制器目标值上下限配置
            {
                // Target limits are set as gauge kPa, and SaveTargetLimitConfig reads them back as
                // gauge kPa, so a round trip keeps the values.
                TargetLimitConfig targetLimitConfig = UserConfigManager.GetControllerTargetLimitConfig();
                controlOption.SetpointLimits.Enabled = targetLimitConfig.Enabled;
                controlOption.SetpointLimits.SetLowerValue(targetLimitConfig.Lrv_kPa_G, PressureType.G);
                controlOption.SetpointLimits.SetUpperValue(targetLimitConfig.Urv_kPa_G, PressureType.G);
            }

            //高度补偿配置
            {
                // Height correction is applied through ServiceManager at once rather than through
                // the clone. SaveHeightCorrectionConfig always stores the temperature in Celsius,
                // so the unit passed here is normally C.
                HeightCorrectionConfig heightCorrectionConfig = UserConfigManager.GetHeightCorrectionConfig();
                ServiceManager.SetBoardHeightCorrection(heightCorrectionConfig.Enable, heightCorrectionConfig.UnitsType, heightCorrectionConfig.Height,
                    heightCorrectionConfig.Density, heightCorrectionConfig.Gravity, heightCorrectionConfig.TemperatureValue, heightCorrectionConfig.TemperatureUnit as TemperatureUnit);
            }

            //去皮配置
            {
                // Tare likewise goes straight to the board. After SaveTareConfig the stored value
                // and unit are in kPa.
                TareConfig tareConfig = UserConfigManager.GetTareConfig();
                ServiceManager.SetBoardTare(tareConfig.Enable, tareConfig.TareValue, tareConfig.Unit as PressureUnit);
            }

            //控制板管道容积设定配置
            {
                VolumeOptionConfig volumeOptionConfig = UserConfigManager.GetVolumeOptionConfig();
                controlOption.VolumeType = volumeOptionConfig.VolumeType;
                controlOption.VolumeML_Fixed = volumeOptionConfig.VolumeML_Fixed;
            }

            //排气转测量转换配置
            {
                VentConvertMeasureConfig ventConvertMeasureConfig = UserConfigManager.GetVentConvertMeasureConfig();
                controlOption.VentConvertMeasure_Enable = ventConvertMeasureConfig.Enable;
                controlOption.VentConvertMeasure_DwellSeconds = ventConvertMeasureConfig.DwellSeconds;
            }
            // All option changes made above reach the controller only through this call. Here the
            // second argument is true, whereas LoadCommonBoardFeatureConfig passes false.
            Controller.SetControlOption(controlOption, true);
        }

        /// <summary>
        /// 保存控制器配置
        /// </summary>
        internal static void SaveControllerConfig()
        {
            // Read-modify-write of the user controller config, so fields not copied here keep
            // their stored values. The saved RangeSelectionMode is the option's, which replaces a
            // stored Base with any Manual that LoadControlOptionConfig forced.
            ControllerConfig controllerConfig = UserConfigManager.GetControllerConfig();

            ControlOption controlOption = Controller.ControlOption;
            controllerConfig.ControllerMode = controlOption.ControllerMode;
            controllerConfig.RangeSelectionMode = controlOption.RangeSelectionMode;
            controllerConfig.PressureType = controlOption.PressureType;
            controllerConfig.IsAutoZero = controlOption.IsAutoZero;
            controllerConfig.AuxiliaryInfo = controlOption.AuxiliaryInfo;
            controllerConfig.VentPressure_kPa = controlOption.AutoVentPressurekPa;
            controllerConfig.ZeroPointCtrlStrategy = controlOption.ZeroPointCtrlStrategy;
            controllerConfig.FixedATMPV_kPa_Abs = controlOption.FixedATMPV_kPa_Abs;
            controllerConfig.MuteControlEnable = controlOption.MuteControlEnable;
            controllerConfig.PMFilterEnable = Controller.Board.PMFilterEnable;
            controllerConfig.PMFilterSeconds = Controller.Board.PMFilterSeconds;
            controllerConfig.OilZeroReturnerLimitPressurekPa = controlOption.OilZeroReturnerLimitPressurekPa;
            controllerConfig.WaterZeroReturnerLimitPressurekPa = controlOption.WaterZeroReturnerLimitPressurekPa;
            controllerConfig.SetPointStrategy = controlOption.SetPointStrategy;
            UserConfigManager.SetControllerConfig(controllerConfig);
        }

        /// <summary>
        /// 保存控制器斜率配置
        /// </summary>
        internal static void SaveSlewRateConfig()
        {
            // A new config object is built each time, so fields not set here take defaults rather
            // than stored values. 0 means max rate enabled and 1 means custom, matching the
            // SlewRateType == 0 check on load.
            SlewRateConfig slewRateConfig = new SlewRateConfig();

            ControlOption controlOption = Controller.ControlOption;
            slewRateConfig.SlewRateType = (byte)(controlOption.ControlSlewRateOption.MaxRateEnable ? 0 : 1);
            slewRateConfig.SlewRatekPaPerSeconds = controlOption.ControlSlewRateOption.CustomSlewRate_kPa_sec;
            UserConfigManager.SetControllerSlewRateConfig(slewRateConfig);
        }

        /// <summary>
        /// 保存排气斜率配置
        /// </summary>
        internal static void SaveVentSlewRateConfig()
        {
            // Same encoding as the control slew rate: 0 for max rate, 1 for the custom value read
            // from the vent option.
            SlewRateConfig slewRateConfig = new SlewRateConfig();

            ControlOption controlOption = Controller.ControlOption;
            slewRateConfig.SlewRateType = (byte)(controlOption.VentSlewRateOption.MaxRateEnable ? 0 : 1);
            slewRateConfig.SlewRatekPaPerSeconds = controlOption.VentSlewRateOption.CustomSlewRate_kPa_sec;
            UserConfigManager.SetVentSlewRateConfig(slewRateConfig);
        }

        /// <summary>
        /// 保存控制器目标值上下限配置
        /// </summary>
        internal static void SaveTargetLimitConfig()
        {
            // A fresh object is built, with the limits read back as gauge kPa to match how
            // LoadControlOptionConfig sets them.
            TargetLimitConfig targetLimitConfig = new TargetLimitConfig();

            ControlOption controlOption = Controller.ControlOption;
            targetLimitConfig.Enabled = controlOption.SetpointLimits.Enabled;
            targetLimitConfig.Lrv_kPa_G = controlOption.SetpointLimits.GetLowerValue(PressureType.G);
            targetLimitConfig.Urv_kPa_G = controlOption.SetpointLimits.GetUpperValue(PressureType.G);
            UserConfigManager.SetControllerTargetLimitConfig(targetLimitConfig);
        }

        /// <summary>
        /// 保存控制器稳定性设定
        /// </summary>
        internal static void SaveStabilityConfig()
        {
            // Always saved as enabled, dynamic, with the single-side value in kPa, so the load's
            // unit conversion becomes kPa to kPa. Because this reads the live option, Fast or
            // Standard overridden values are saved too.
            StabilityConfig stabilityConfig = new StabilityConfig();

            ControlOption controlOption = Controller.ControlOption;
            stabilityConfig.Enable = true;
            stabilityConfig.StabilityType = StabilityType.Dynamic;
            stabilityConfig.IsStabilityValueInPercent = controlOption.StabilityOption.IsStabilityValueInPercent;
            stabilityConfig.StabilityValueInPercent = controlOption.StabilityOption.StablilityToleranceByFSPercent;
            stabilityConfig.StabilityValue = controlOption.StabilityOption.StablilityValuekPaInSingleSide;
            stabilityConfig.StabilityUnit = PressureUnit.kPa;
            stabilityConfig.StabilityTimeSeconds = controlOption.StabilityOption.StabilityTimeSeconds;
            UserConfigManager.SetControllerStabilityConfig(stabilityConfig);
        }

        /// <summary>
        /// 保存高度补偿配置
        /// </summary>
        /// <param name="nngHeightCorrection">高度补偿信息</param>
        internal static void SaveHeightCorrectionConfig(NngHeightCorrection nngHeightCorrection)
        {
            // IsMetric maps to Metric and anything else to Inch. The temperature is converted to
            // Celsius using the unit found by TemperatureUnitId, and the stored unit is set to C.
            HeightCorrectionConfig heightCorrectionConfig = UserConfigManager.GetHeightCorrectionConfig();

            heightCorrectionConfig.Enable = nngHeightCorrection.Enabled;
            heightCorrectionConfig.UnitsType =
                nngHeightCorrection.IsMetric ? UnitsType.Metric : UnitsType.Inch;
            heightCorrectionConfig.Height = nngHeightCorrection.Height;
            heightCorrectionConfig.Density = nngHeightCorrection.Density;
            heightCorrectionConfig.Gravity = nngHeightCorrection.Gravity;
            heightCorrectionConfig.TemperatureValue =
                TemperatureUnit.ConvertToCelsius(nngHeightCorrection.Temperature, Units.GetUnitById(nngHeightCorrection.TemperatureUnitId) as TemperatureUnit);
            heightCorrectionConfig.TemperatureUnit = TemperatureUnit.C;
            UserConfigManager.SetHeightCorrectionConfig(heightCorrectionConfig);
        }

        /// <summary>
        /// 保存去皮配置
        /// </summary>
        /// <param name="nngTare">去皮配置</param>
        internal static void SaveTareConfig(NngTare nngTare)
        {
            // The tare is converted to kPa with the board's converter, using the unit found by
            // TareUnitId, and stored with unit kPa.
            TareConfig tareConfig = UserConfigManager.GetTareConfig();
            tareConfig.Enable = nngTare.Enabled;
            tareConfig.TareValue = Controller.Board.UnitConvertToKPa(nngTare.TareValue, Units.GetUnitById(nngTare.TareUnitId) as PressureUnit);
            tareConfig.Unit = PressureUnit.kPa;
            UserConfigManager.SetTareConfig(tareConfig);
        }

        /// <summary>
        /// 保存控制板管道容积配置
        /// </summary>
        internal static void SaveVolumeOptionConfig()
        {
            VolumeOptionConfig volumeOptionConfig = UserConfigManager.GetVolumeOptionConfig();

            ControlOption controlOption = Controller.ControlOption;
            volumeOptionConfig.VolumeType = controlOption.VolumeType;
            // The int cast drops any fractional millilitres, so such a volume does not survive a
            // save and reload unchanged.
            volumeOptionConfig.VolumeML_Fixed = (int)controlOption.VolumeML_Fixed;
            UserConfigManager.SetVolumeOptionConfig(volumeOptionConfig);
        }

        /// <summary>
        /// 保存内部排气到测量的转换配置
        /// </summary>
        internal static void SaveVentConvertMeasureConfig()
        {
            VentConvertMeasureConfig config = UserConfigManager.GetVentConvertMeasureConfig();

            ControlOption controlOption = Controller.ControlOption;
            config.Enable = controlOption.VentConvertMeasure_Enable;
            config.DwellSeconds = controlOption.VentConvertMeasure_DwellSeconds;
            UserConfigManager.SetVentConvertMeasureConfig(config);
        }


        /// <summary>
        /// Runs in two steps. In Manual mode it restores each online module's stored functional
        /// item by logical id; liquid boards also restore external module 0. Then, in every mode,
        /// it picks the control reference item.
        /// </summary>
        internal static void LoadRangeSelectionConfig()
        {
            RangeSelectionConfig rangeselectionConfig = UserConfigManager.GetRangeSelectionConfig();

            if (ServiceManager.Controller.ControlOption.RangeSelectionMode == RangeSelectionMode.Manual)
            {
                if (Controller.Board.IsLiquidControl)
                {
                    if (LiquidControlBoard.Instance.IPMH.IsOnline)
                    {
                        SetPMRangeSelectionByLogicId(LiquidControlBoard.Instance.IPMH, rangeselectionConfig.ManualMode_IPMH_LogicId);
                    }

                    if (LiquidControlBoard.Instance.IPML.IsOnline)
                    {
                        SetPMRangeSelectionByLogicId(LiquidControlBoard.Instance.IPML, rangeselectionConfig.ManualMode_IPML_LogicId);
                    }

                    if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                    {
                        SetPMRangeSelectionByLogicId(LiquidControlBoard.Instance.ExternalModules[0], rangeselectionConfig.ManualMode_Ext_LogicId);
                    }
                }
                else
                {
                    if (GasControlBoard.Instance.IPMH.IsOnline)
                    {
                        SetPMRangeSelectionByLogicId(GasControlBoard.Instance.IPMH, rangeselectionConfig.ManualMode_IPMH_LogicId);
                    }

                    if (GasControlBoard.Instance.IPML.IsOnline)
                    {
                        SetPMRangeSelectionByLogicId(GasControlBoard.Instance.IPML, rangeselectionConfig.ManualMode_IPML_LogicId);
                    }
                }
            }
            // The reference is the controllable item with the stored CtrlModuleLogicId whose
            // module is online, otherwise the first item with an online module. If neither exists,
            // the selection is left as it is. Items with a null Channel compare as null and are
            // skipped.
            var ctrlRefPressureModule = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == rangeselectionConfig.CtrlModuleLogicId && o.Channel?.Module.IsOnline == true);
            if (ctrlRefPressureModule != null)
            {
                RepMgr.SetRangeSelectedIndex(rangeselectionConfig.CtrlModuleLogicId);
            }
            else
            {
                ctrlRefPressureModule = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.Channel?.Module.IsOnline == true);
                if (ctrlRefPressureModule != null)
                {
                    RepMgr.SetRangeSelectedIndex(ctrlRefPressureModule.LogicalId);
                }
            }
        }

        /// <summary>
        /// Captures the current functional item logical id of each online module, while offline
        /// modules keep their stored ids. On gas boards the external id comes from EPM and only for
        /// the BP category. ctrlModuleLogicId is stored as given.
        /// </summary>
        internal static void SaveRangeSlectionConfig(int ctrlModuleLogicId)
        {
            RangeSelectionConfig rangeselectionConfig = UserConfigManager.GetRangeSelectionConfig();
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    rangeselectionConfig.ManualMode_IPMH_LogicId = LiquidControlBoard.Instance.IPMH.Channel.SelectedFunctionalItem.LogicalId;
                }
                if (LiquidControlBoard.Instance.IPML.IsOnline)
                {
                    rangeselectionConfig.ManualMode_IPML_LogicId = LiquidControlBoard.Instance.IPML.Channel.SelectedFunctionalItem.LogicalId;
                }
                if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                {
                    rangeselectionConfig.ManualMode_Ext_LogicId = LiquidControlBoard.Instance.ExternalModules[0].Channel.SelectedFunctionalItem.LogicalId;
                }
            }
            else
            {
                if (GasControlBoard.Instance.IPMH.IsOnline)
                {
                    rangeselectionConfig.ManualMode_IPMH_LogicId = GasControlBoard.Instance.IPMH.Channel.SelectedFunctionalItem.LogicalId;
                }
                if (GasControlBoard.Instance.IPML.IsOnline)
                {
                    rangeselectionConfig.ManualMode_IPML_LogicId = GasControlBoard.Instance.IPML.Channel.SelectedFunctionalItem.LogicalId;
                }
                if (GasControlBoard.Instance.IsExternalModuleOnline && GasControlBoard.Instance.Feature.BoardCategory == ControlBoardCategory.BP)
                {
                    rangeselectionConfig.ManualMode_Ext_LogicId = GasControlBoard.Instance.EPM.Channel.SelectedFunctionalItem.LogicalId;
                }
            }
            rangeselectionConfig.CtrlModuleLogicId = ctrlModuleLogicId;
            UserConfigManager.SetRangeSelectionConfig(rangeselectionConfig);
        }

        /// <summary>
        /// Selects the module's functional item with the given logical id. When none matches, it
        /// falls back to ServiceManager.GetMaxUrvPressureFunctionalItem. Any exception is caught
        /// and ignored, so the caller continues and the module may keep its previous item.
        /// </summary>
        internal static void SetPMRangeSelectionByLogicId(TelveriaPressureModule pm, int logicId)
        {
            try
            {
                var ctrlRefPressureModule = pm.Channel.PressureFunctionalItems.FirstOrDefault(o => o.LogicalId == logicId);
                if (ctrlRefPressureModule != null)
                {
                    pm.Channel.SetFunctionalItem(ctrlRefPressureModule);
                }
                else
                {
                    var newFI = ServiceManager.GetMaxUrvPressureFunctionalItem(pm);
                    pm.Channel.SetFunctionalItem(newFI);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
