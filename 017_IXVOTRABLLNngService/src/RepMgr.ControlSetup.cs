/*
 * Serves the controller's control-setup settings over NNG messages, both reading them and applying
 * changes. GetNngControlSetupInfo clones the controller's ControlOption and combines it with user,
 * manufacturer and board-feature configs. It converts stored kPa values into the current pressure
 * unit, and rates into the user's rate unit, rounding to the controller's decimals and building
 * display text. Most setters read a model from the message, change a cloned ControlOption, apply
 * it with SetControlOption(opt, false) and save the matching config only when that call succeeds.
 * The height-correction and tare setters instead re-derive the nominal target around the change to
 * the board's correction.
 */
using System;
using IXVOTRA.BLL.Controller;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Message.NNG.CommMsg;
using XConvert = Obdalio.DotNetEx.XConvert;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Builds the full setup snapshot, including slew rates, vent pressure, stability, setpoint
        /// limits, height correction, tare, volume, vent-to-measure and fixed atmosphere.
        /// Feature-config bounds are converted with the same unit and rounding as the values they
        /// bound, so a client can compare them directly.
        /// </summary>
        private static NngControlSetupInfo GetNngControlSetupInfo()
        {
            var result = new NngControlSetupInfo();
            // All option fields below are read from this clone; the only option-derived values
            // read elsewhere are Decimals, Digits and the pressure unit data, which come straight
            // from the controller.
            var opt = ServiceManager.Controller.ControlOption.Clone();
            var unit = ServiceManager.Controller.PressureUnit;
            var unitName = ServiceManager.Controller.PressureUnitName;
            var unitCommunicationName = ServiceManager.Controller.PressureUnitCommunicationName;
            var ptype = opt.PressureType;

            // p supplies RUnit, the rate unit for every PerTime value. The same config is fetched
            // again further down for its temperature unit.
            var p = UserConfigManager.GetPersonalizationConfig();
            // featConfig holds the allowed ranges in kPa, kPa per second, percent and seconds.
            // These ranges both clamp current slew rates and are reported as limits.
            var featConfig = ConfigHelper.ControllerConfigHelper.GetSpecialBoardFeatureConfig();

            result.PressureUnitId = unit.Id;
            result.PressureUnitText = unitName;
            result.PressureUnitCommucationText = unitCommunicationName;
            result.PType = ptype;

            var mfrConfig = MfrConfigManager.GetProductFeatureConfig();
            // EnableSetPType stays at its default unless the manufacturer feature config allows a
            // pressure-type change. GetEnableSetPType makes the same check on its own.
            if (mfrConfig.IsSupportPressureTypeChange)
            {
                result.EnableSetPType = true;
            }

            result.ControllerMode = opt.ControllerMode;

            result.RangeSelectionMode = opt.RangeSelectionMode;

            result.Decimals = ServiceManager.Controller.Decimals;
            result.ZeroPointCtrlStrategy = opt.ZeroPointCtrlStrategy;
            result.MuteControlEnable = opt.MuteControlEnable;
            result.ManualStepMode = ServiceManager.ManualStep.ManualStepMode;
            result.SetPointStrategy = opt.SetPointStrategy;

            result.ControlSlewRate = new NngSlewRate();
            // SlewRateType is 0 when max rate is enabled and 1 otherwise. The same mapping is used
            // for the vent slew rate.
            result.ControlSlewRate.SlewRateType = (byte)(opt.ControlSlewRateOption.MaxRateEnable ? 0 : 1);


            // Each rate bound is produced in two forms. PerSecond converts kPa/s into the current
            // pressure unit per second. PerTime then also converts from RateUnit._1_s into
            // p.RUnit. Both are rounded with GetDoubleRoundByCalculateDigits to result.Decimals.
            result.ControlSlewRate.ControlPressureRateLowerPerTime = ServiceManager
                                                                      .GetDoubleRoundByCalculateDigits(
                                                                          UnitConvert(UnitConvertFromKPa(featConfig.ControlRateLower_kPaPreSecond, unit), RateUnit._1_s, p.RUnit)
                                                                        , result.Decimals);

            result.ControlSlewRate.ControlPressureRateLowerPerSecond = ServiceManager
                                                                       .GetDoubleRoundByCalculateDigits(
                                                                           UnitConvertFromKPa(featConfig.ControlRateLower_kPaPreSecond, unit), result.Decimals);

            result.ControlSlewRate.ControlPressureRateUpperPerTime = ServiceManager
                                                                     .GetDoubleRoundByCalculateDigits(
                                                                         UnitConvert(UnitConvertFromKPa(featConfig.ControlRateUpper_kPaPreSecond, unit), RateUnit._1_s, p.RUnit)
                                                                       , result.Decimals);

            result.ControlSlewRate.ControlPressureRateUpperPerSecond = ServiceManager
                                                                       .GetDoubleRoundByCalculateDigits(
                                                                           UnitConvertFromKPa(featConfig.ControlRateUpper_kPaPreSecond, unit), result.Decimals);

            var slewRateCfg = UserConfigManager.GetControllerSlewRateConfig();
            // With max rate enabled, the rate comes from the slew-rate user config; otherwise it
            // comes from the option's internal-calc value. It is then clamped to the feature
            // bounds. For example, with bounds of 0.1–50 kPa/s, 80 becomes 50 and 0.05 becomes
            // 0.1.
            var slewRateValue = opt.ControlSlewRateOption.MaxRateEnable ? 
                slewRateCfg.SlewRatekPaPerSeconds : opt.ControlSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;
            if (slewRateValue < featConfig.ControlRateLower_kPaPreSecond) slewRateValue = featConfig.ControlRateLower_kPaPreSecond;
            if (slewRateValue > featConfig.ControlRateUpper_kPaPreSecond) slewRateValue = featConfig.ControlRateUpper_kPaPreSecond;

            result.ControlSlewRate.SlewRateValuePerTime = ServiceManager
                                                          .GetDoubleRoundByCalculateDigits(
                                                              UnitConvert(UnitConvertFromKPa(slewRateValue, unit), RateUnit._1_s, p.RUnit)
                                                            , result.Decimals);
            // The digit count for the text comes from GetMaxDigits on the already rounded per-time
            // value and result.Decimals.
            result.ControlSlewRate.SlewRateValuePerTimeText = XConvert.ToString(result.ControlSlewRate.SlewRateValuePerTime,
                                                                                ServiceManager.GetMaxDigits(result.ControlSlewRate.SlewRateValuePerTime, result.Decimals),
                                                                                true);

            result.ControlSlewRate.SlewRateValuePerSecond = ServiceManager
                                                            .GetDoubleRoundByCalculateDigits(
                                                                UnitConvertFromKPa(slewRateValue, unit), result.Decimals);

            result.ControlSlewRate.PressureUnitId = unit.Id;
            result.ControlSlewRate.PressureUnitText = unit.Name;
            result.ControlSlewRate.RateUnitId = p.RUnit.Id;
            result.ControlSlewRate.RateUnitText = p.RUnit.Name;
            // Every "1" character anywhere in the rate unit name is removed before the name is
            // appended to the pressure unit name, not just a leading one.
            result.ControlSlewRate.UnitText = unit.Name + p.RUnit.Name.Replace("1", "");
            // Only the control slew rate gets UnitCommunicationText, built from the pressure
            // unit's CommunicationName.
            result.ControlSlewRate.UnitCommunicationText = unit.CommunicationName + p.RUnit.Name.Replace("1", "");

            // The vent slew rate is assigned only for non-liquid boards. On liquid control boards
            // this method leaves VentSlewRate unassigned.
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                result.VentSlewRate = new NngSlewRate();
                // Follows the control slew-rate steps with the vent bounds. The bounds are stored
                // in the fields named ControlPressureRate, and there are no PerSecond bound values
                // and no UnitCommunicationText here.
                result.VentSlewRate.SlewRateType = (byte)(opt.VentSlewRateOption.MaxRateEnable ? 0 : 1);

                var slewRateVentCfg = UserConfigManager.GetVentSlewRateConfig();
                var slewRateValueVent = opt.VentSlewRateOption.MaxRateEnable ? 
                    slewRateVentCfg.SlewRatekPaPerSeconds : opt.VentSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;
                // Lower bound is checked before upper. If the vent lower bound ever exceeded the
                // upper one, the upper bound would win.
                if (slewRateValueVent < featConfig.VentRateLower_KPaPreSecond) slewRateValueVent = featConfig.VentRateLower_KPaPreSecond;
                if (slewRateValueVent > featConfig.VentRateUpper_KPaPreSecond) slewRateValueVent = featConfig.VentRateUpper_KPaPreSecond;

                result.VentSlewRate.SlewRateValuePerTime = ServiceManager
                                                           .GetDoubleRoundByCalculateDigits(
                                                               UnitConvert(UnitConvertFromKPa(slewRateValueVent, unit), RateUnit._1_s, p.RUnit)
                                                             , result.Decimals);

                result.VentSlewRate.SlewRateValuePerTimeText = XConvert.ToString(result.VentSlewRate.SlewRateValuePerTime,
                                                                                 ServiceManager.GetMaxDigits(result.VentSlewRate.SlewRateValuePerTime, result.Decimals),
                                                                                 true);

                result.VentSlewRate.SlewRateValuePerSecond = ServiceManager
                                                             .GetDoubleRoundByCalculateDigits(
                                                                 UnitConvertFromKPa(slewRateValueVent, unit), result.Decimals);

                result.VentSlewRate.ControlPressureRateLowerPerTime = ServiceManager
                                                                      .GetDoubleRoundByCalculateDigits(
                                                                          UnitConvert(UnitConvertFromKPa(featConfig.VentRateLower_KPaPreSecond, unit), RateUnit._1_s, p.RUnit)
                                                                        , result.Decimals);

                result.VentSlewRate.ControlPressureRateUpperPerTime = ServiceManager
                                                                      .GetDoubleRoundByCalculateDigits(
                                                                          UnitConvert(UnitConvertFromKPa(featConfig.VentRateUpper_KPaPreSecond, unit), RateUnit._1_s, p.RUnit)
                                                                        , result.Decimals);

                result.VentSlewRate.PressureUnitId = unit.Id;
                result.VentSlewRate.PressureUnitText = unit.Name;
                result.VentSlewRate.RateUnitId = p.RUnit.Id;
                result.VentSlewRate.RateUnitText = p.RUnit.Name;
                result.VentSlewRate.UnitText = unit.Name + p.RUnit.Name.Replace("1", "");
            }
            
            result.VentPressure = new NngVentPressure();
            result.VentPressure.PType = ptype;

            double ventPressure = opt.AutoVentPressurekPa;
            // For the sealed pressure type, 100 kPa is added before conversion, and the same
            // offset is added to the bounds below. For example, a stored 5 kPa becomes 105 kPa
            // before it is converted.
            if (ptype == PressureType.Sealed) ventPressure += 100;
            // The value itself is not rounded; only its text uses result.Decimals. The bounds
            // below are rounded with Math.Round.
            result.VentPressure.VentPressureValue = UnitConvertFromKPa(ventPressure, unit);

            result.VentPressure.VentPressureValueText =
                XConvert.ToString(result.VentPressure.VentPressureValue, result.Decimals, true);
            result.VentPressure.UnitId = unit.Id;
            result.VentPressure.UnitText = unitName;
            result.VentPressure.UnitCommunicationText = unitCommunicationName;

            double ventPressureLower = featConfig.VentPressureLower_KPa;
            double ventPressureUpper = featConfig.VentPressureUpper_KPa;
            if (ptype == PressureType.Sealed)
            {
                ventPressureLower += 100;
                ventPressureUpper += 100;
            }
            result.VentPressure.VentPressureLower = Math.Round(UnitConvertFromKPa(ventPressureLower, unit), result.Decimals);
            result.VentPressure.VentPressureUpper = Math.Round(UnitConvertFromKPa(ventPressureUpper, unit), result.Decimals);

            result.Stability = new NngStability();
            // Stability is reported both as a percent with its percent bounds and as an absolute
            // single-side value converted from kPa.
            result.Stability.IsStabilityValueInPercent = opt.StabilityOption.IsStabilityValueInPercent;
            result.Stability.StabilityValueInPercent = opt.StabilityOption.StablilityToleranceByFSPercent;
            result.Stability.StabilityValueInPercentLower = featConfig.StabilityInPercentLower;
            result.Stability.StabilityValueInPercentUpper = featConfig.StabilityInPercentUpper;
            var stabilityVal = UnitConvertFromKPa(opt.StabilityOption.StablilityValuekPaInSingleSide, unit);
            // Unlike the other roundings, this call passes 16 and MidpointRounding.AwayFromZero,
            // so a midpoint value rounds away from zero here.
            result.Stability.StabilityValue = ServiceManager
                .GetDoubleRoundByCalculateDigits(stabilityVal, result.Decimals, 16, MidpointRounding.AwayFromZero);
            result.Stability.StabilityValueLower = Math.Round(
                 UnitConvertFromKPa(featConfig.StabilityValueInSingleSideLower_kPa, unit), result.Decimals);
            result.Stability.StabilityValueUpper = Math.Round(
                 UnitConvertFromKPa(featConfig.StabilityValueInSingleSideUpper_kPa, unit), result.Decimals);
            result.Stability.StabilityUnitId = unit.Id;
            result.Stability.StabilityUnitText = unit.Name;

            // Stability time and its bounds are in seconds and are passed through without
            // conversion.
            result.Stability.StabilityTime = opt.StabilityOption.StabilityTimeSeconds;
            result.Stability.StabilitySecondLower = featConfig.StabilitySecondLower;
            result.Stability.StabilitySecondUpper = featConfig.StabilitySecondUpper;

            result.TargetLimit = new NngTargetLimit();
            result.TargetLimit.Enabled = opt.SetpointLimits.Enabled;
            // Lrv and Urv depend on the pressure type. Their text uses the controller's Digits and
            // Decimals with Enhanced truncation, unlike the decimals-only text elsewhere.
            result.TargetLimit.Lrv = UnitConvertFromKPa(opt.SetpointLimits.GetLowerValue(ptype), unit);
            result.TargetLimit.LrvText =
                XConvert.ToString(result.TargetLimit.Lrv, ServiceManager.Controller.Digits,
                                  ServiceManager.Controller.Decimals,
                                  TruncateSignificantDigitsMethod.Enhanced);
            result.TargetLimit.Urv = UnitConvertFromKPa(opt.SetpointLimits.GetUpperValue(ptype), unit);
            result.TargetLimit.UrvText =
                XConvert.ToString(result.TargetLimit.Urv, ServiceManager.Controller.Digits,
                                  ServiceManager.Controller.Decimals,
                                  TruncateSignificantDigitsMethod.Enhanced);
            result.TargetLimit.UnitId = unit.Id;
            result.TargetLimit.UnitText = unitName;
            result.TargetLimit.PType = ptype;

            // LowerLimit and UpperLimit come from SetpointLimits.Option rather than from
            // SetpointLimits, and are converted and formatted the same way as Lrv and Urv.
            result.TargetLimit.LowerLimit =
                UnitConvertFromKPa(opt.SetpointLimits.Option.GetLowerLimitValue(ptype), unit);
            result.TargetLimit.LowerLimitText =
                XConvert.ToString(result.TargetLimit.LowerLimit, ServiceManager.Controller.Digits,
                                  ServiceManager.Controller.Decimals,
                                  TruncateSignificantDigitsMethod.Enhanced);
            result.TargetLimit.UpperLimit =
                UnitConvertFromKPa(opt.SetpointLimits.Option.GetUpperLimitValue(ptype), unit);
            result.TargetLimit.UpperLimitText =
                XConvert.ToString(result.TargetLimit.UpperLimit, ServiceManager.Controller.Digits,
                                  ServiceManager.Controller.Decimals,
                                  TruncateSignificantDigitsMethod.Enhanced);
            result.IsAutoZero = opt.IsAutoZero;

            var heightCorrection = UserConfigManager.GetHeightCorrectionConfig();
            var hResult = new NngHeightCorrection();
            hResult.Enabled           = heightCorrection.Enable;
            // IsMetric is true only for UnitsType.Metric. SetHeightCorrection maps false back to
            // UnitsType.US.
            hResult.IsMetric          = heightCorrection.UnitsType == Obdalio.Business.Config.UnitsType.Metric;
            hResult.Height            = heightCorrection.Height;
            hResult.Density           = heightCorrection.Density;
            hResult.Gravity           = heightCorrection.Gravity;
            // This is the same call that produced p above; here it is used only for the
            // temperature unit TUnit.
            var PersonalizationConfig = UserConfigManager.GetPersonalizationConfig();
            // Temperature_Celsius keeps the stored Celsius value, while Temperature is converted
            // into TUnit. SetHeightCorrection reads Temperature together with TemperatureUnitId.
            hResult.Temperature_Celsius = heightCorrection.TemperatureValue;
            hResult.Temperature       = TemperatureUnit.ConvertFromCelsius(heightCorrection.TemperatureValue, PersonalizationConfig.TUnit);
            // The limits are 0 °C and 50 °C converted into TUnit and rounded to 2 places. In
            // Fahrenheit, for example, they would be 32 and 122.
            hResult.TemperatureLowerLimit = Math.Round(TemperatureUnit.ConvertFromCelsius(0f, PersonalizationConfig.TUnit), 2);
            hResult.TemperatureUpperLimit = Math.Round(TemperatureUnit.ConvertFromCelsius(50f, PersonalizationConfig.TUnit), 2);
            hResult.TemperatureUnitId = PersonalizationConfig.TUnit.Id;
            hResult.TemperatureUnitText = PersonalizationConfig.TUnit.Name;
            result.HeightCorrection = hResult;

            var tareCorrectioResult = new NngTare();
            var tareCorrection = UserConfigManager.GetTareConfig();
            tareCorrectioResult.Enabled = tareCorrection.Enable;
            // The tare is stored in kPa and reported in the current pressure unit. SetTare passes
            // TareValue back with the unit named by TareUnitId.
            tareCorrectioResult.TareValue = UnitConvertFromKPa(tareCorrection.TareValue, unit);
            tareCorrectioResult.TareValueText = XConvert.ToString(tareCorrectioResult.TareValue, result.Decimals, true); 
            tareCorrectioResult.TareUnitId = unit.Id;
            tareCorrectioResult.TareUnitText = unitName;
            result.Tare = tareCorrectioResult;

            var option = new NngVolumeOption();
            option.VolumeTypeIsFixed = (opt.VolumeType == VesselVolumeType.FixedVolumeType);
            // The cast to int drops any fraction, so 250.9 mL is reported as 250.
            option.VolumeML = (int)opt.VolumeML_Fixed;
            result.VolumeOption = option;

            var ventConvertMeasure = new NngVentConvertMeasure();
            ventConvertMeasure.Enable = opt.VentConvertMeasure_Enable;
            ventConvertMeasure.DwellSeconds = opt.VentConvertMeasure_DwellSeconds;
            result.VentConvertMeasure = ventConvertMeasure;

            var fixedATMPVInfo = new NngFixedATMPVInfo();
            // The fixed atmosphere stays in absolute kPa with no conversion to the current unit.
            // It is rounded to one more decimal than GetPressureDecmial reports with step 0.0001,
            // and the text recomputes that count from the rounded value.
            fixedATMPVInfo.FixedATMPV = Math.Round(opt.FixedATMPV_kPa_Abs, ServiceManager.GetPressureDecmial(opt.FixedATMPV_kPa_Abs, 0.0001) + 1);
            fixedATMPVInfo.FixedATMPVText = XConvert.ToString(fixedATMPVInfo.FixedATMPV, ServiceManager.GetPressureDecmial(fixedATMPVInfo.FixedATMPV, 0.0001) + 1,true);
            // The bounds are fixed at 60 and 120, in the kPa unit reported below rather than the
            // current pressure unit.
            fixedATMPVInfo.FixedATMPV_Lower = 60;
            fixedATMPVInfo.FixedATMPV_Upper = 120;
            fixedATMPVInfo.UnitId = PressureUnit.kPa.Id;
            // The unit text is the kPa unit name with ".a" appended.
            fixedATMPVInfo.UnitText = PressureUnit.kPa.Name + ".a";
            result.FixedATMPVInfo = fixedATMPVInfo;

            return result;
        }

        /// <summary>
        /// The message is not read. The handler reloads the control option config and always
        /// answers true.
        /// </summary>
        private static NngBooleanModel RestoreControlSetupInfo(NngCommMsg msg)
        {
            ConfigHelper.ControllerConfigHelper.LoadControlOptionConfig();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// The message is not read. The handler answers whether the manufacturer feature config
        /// allows a pressure-type change.
        /// </summary>
        private static NngBooleanModel GetEnableSetPType(NngCommMsg msg)
        {
            bool result = false;

            var mfrConfig = MfrConfigManager.GetProductFeatureConfig();
            if (mfrConfig.IsSupportPressureTypeChange)
            {
                result = true;
            }

            return new NngBooleanModel(result);
        }

        private static NngBooleanModel SetVolumeOption(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngVolumeOption>();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            // A false VolumeTypeIsFixed selects AutoDetectType. VolumeML is copied in either case,
            // widened from int to double.
            opt.VolumeType = para.VolumeTypeIsFixed ? VesselVolumeType.FixedVolumeType : VesselVolumeType.AutoDetectType;
            opt.VolumeML_Fixed = (double)para.VolumeML;
            bool success = false;
            // As in every setter here, the second argument is false. When the call fails, nothing
            // is saved and false is returned.
            success = ServiceManager.Controller.SetControlOption(opt, false);
            if (success)
                ConfigHelper.ControllerConfigHelper.SaveVolumeOptionConfig();
            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetVentConvertMeasure(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngVentConvertMeasure>();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            opt.VentConvertMeasure_Enable = para.Enable;

            // The dwell time is clamped to the bounds carried in the same message, e.g. 0–600 turns
            // 750 into 600.
            if (para.DwellSeconds < para.DwellSecondsLower) para.DwellSeconds = para.DwellSecondsLower;
            if (para.DwellSeconds > para.DwellSecondsUpper) para.DwellSeconds = para.DwellSecondsUpper;
            // para is modified in place before it is copied. Lower is applied first, so with lower
            // 10, upper 5 and value 7, the value becomes 10 and then 5.
            opt.VentConvertMeasure_DwellSeconds = para.DwellSeconds;

            bool success = false;
            success = ServiceManager.Controller.SetControlOption(opt, false);
            if (success)
                ConfigHelper.ControllerConfigHelper.SaveVentConvertMeasureConfig();
            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetFixedATMPV(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngFixedATMPVInfo>();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            // The value is narrowed to float. No check against the 60–120 bounds reported by
            // GetNngControlSetupInfo is made here.
            opt.FixedATMPV_kPa_Abs = (float)para.FixedATMPV;
            bool success = ServiceManager.Controller.SetControlOption(opt, false);
            // On success the whole controller config is saved, not a section of its own.
            if (success)
                ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetMuteControl(NngCommMsg msg)
        {
            // The input arrives as an NngBooleanModel, and its BooleanValue becomes
            // MuteControlEnable.
            var para = msg.GetNngModel<NngBooleanModel>();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            opt.MuteControlEnable = para.BooleanValue;
            bool success = ServiceManager.Controller.SetControlOption(opt, false);
            if (success)
                ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetSetPointStrategy(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngStringModel>();
            bool success = false;
            SetPointStrategy strategy;
            // TryParse accepts names and numeric strings. IsDefined then rejects numbers that
            // match no member, so "999" makes the handler answer false with nothing changed.
            if (Enum.TryParse<SetPointStrategy>(para.StringValue, out strategy) &&
                Enum.IsDefined<SetPointStrategy>(strategy))
            {
                // The strategy is written to the live ControlOption without a clone and without
                // SetControlOption. The config is then saved and true is returned unconditionally.
                ServiceManager.Controller.ControlOption.SetPointStrategy = strategy;
                ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
                success = true;
            }

            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetZeroPointControlStrategy(NngCommMsg msg)
        {
            bool result = false;
            var para = msg.GetNngModel<NngStringModel>();
            ZeroPointControlStrategy zStrategy;
            if (Enum.TryParse<ZeroPointControlStrategy>(para.StringValue, out zStrategy) &&
                Enum.IsDefined<ZeroPointControlStrategy>(zStrategy))
            {
                // The option is cloned only after the string has parsed to a defined member. An
                // invalid string leaves the result false and saves nothing.
                var opt = ServiceManager.Controller.ControlOption.Clone();
                opt.ZeroPointCtrlStrategy = zStrategy;
                result = ServiceManager.Controller.SetControlOption(opt, false);
                if (result)
                    ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(result);
        }

        private static NngBooleanModel SetHeightCorrection(NngCommMsg msg)
        {
            // Always answers true, and the config is saved even when no controlling item is
            // selected, in which case the board is left unchanged.
            var para = msg.GetNngModel<NngHeightCorrection>();
            bool success = false;
            SetHeightCorrection(para);
            ConfigHelper.ControllerConfigHelper.SaveHeightCorrectionConfig(para);
            success = true;
            return new NngBooleanModel(success);
        }

        /// <summary>
        /// Keeps the nominal target equivalent across a height-correction change. The reference
        /// value is derived using the old correction, the board correction is then replaced, and
        /// the target is rebuilt from that reference using the new one. Swapping the steps would
        /// run both conversions with the new settings.
        /// </summary>
        private static void SetHeightCorrection(NngHeightCorrection para)
        {
            // Without a selected controlling item, nothing is applied to the board. The caller
            // still saves the config.
            if (ServiceManager.Controller.SelectedControllingFuncItem != null)
            {
                double nominalTargetPressure_kPa = ServiceManager.Controller.Board.TargetParams.NominalTargetPressure_kPa;

                double refNominalPressure_kPa = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(
                    ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType,
                    ServiceManager.Controller.SelectedControllingFuncItem, nominalTargetPressure_kPa,
                    ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());

                // Passes Temperature in the unit given by TemperatureUnitId, not
                // Temperature_Celsius. The unit comes from Units.GetUnitById with an "as" cast.
                ServiceManager.SetBoardHeightCorrection(para.Enabled,
                    para.IsMetric ? Obdalio.Business.Config.UnitsType.Metric : Obdalio.Business.Config.UnitsType.US,
                    para.Height, para.Density, para.Gravity, para.Temperature, Units.GetUnitById(para.TemperatureUnitId) as Obdalio.Core.TemperatureUnit);

                nominalTargetPressure_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(
                    ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType,
                    ServiceManager.Controller.SelectedControllingFuncItem, refNominalPressure_kPa,
                    ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());


                var unit = ServiceManager.Controller.PressureUnit;
                var nominalPressure = UnitConvertFromKPa(nominalTargetPressure_kPa, unit);

                // TargetParams is pointed at the current board before UpdateNominalPressure
                // receives the rebuilt target in the controller's pressure unit.
                ServiceManager.Controller.Board.TargetParams.Board = ServiceManager.Controller.Board;
                ServiceManager.Controller.Board.TargetParams.UpdateNominalPressure(unit, nominalPressure);
            }
        }

        private static NngBooleanModel SetTare(NngCommMsg msg)
        {
            // Like SetHeightCorrection, this saves the tare config and answers true whether or not
            // a controlling item is selected.
            var para = msg.GetNngModel<NngTare>();
            bool success = false;
            SetTare(para);
            ConfigHelper.ControllerConfigHelper.SaveTareConfig(para);
            success = true;
            return new NngBooleanModel(success);
        }



        /// <summary>
        /// Uses the same reverse, change, forward sequence as the height-correction setter, with
        /// the board's tare as the setting being replaced.
        /// </summary>
        private static void SetTare(NngTare para)
        {
            if (ServiceManager.Controller.SelectedControllingFuncItem != null)
            {
                double nominalTargetPressure_kPa = ServiceManager.Controller.Board.TargetParams.NominalTargetPressure_kPa;

                double refNominalPressure_kPa = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(
                    ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType,
                    ServiceManager.Controller.SelectedControllingFuncItem, nominalTargetPressure_kPa,
                    ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());

                // TareValue is interpreted in the pressure unit named by TareUnitId, which is
                // looked up and cast with "as".
                ServiceManager.SetBoardTare(para.Enabled, para.TareValue, Units.GetUnitById(para.TareUnitId) as Obdalio.Core.PressureUnit);

                nominalTargetPressure_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(
                    ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType,
                    ServiceManager.Controller.SelectedControllingFuncItem, refNominalPressure_kPa,
                    ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());


                var unit = ServiceManager.Controller.PressureUnit;
                var nominalPressure = UnitConvertFromKPa(nominalTargetPressure_kPa, unit);

                ServiceManager.Controller.Board.TargetParams.Board = ServiceManager.Controller.Board;
                ServiceManager.Controller.Board.TargetParams.UpdateNominalPressure(unit, nominalPressure);
            }
        }

        private static NngBooleanModel SetRangeSelectionMode(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngStringModel>();
            RangeSelectionMode mode;
            // A string that does not parse, or a number matching no member, is rejected before the
            // option is touched.
            if (!Enum.TryParse<RangeSelectionMode>(para.StringValue, out mode)
                || !Enum.IsDefined<RangeSelectionMode>(mode))
            {
                return new NngBooleanModel(false);
            }
            bool success = SetRangeSelectionMode(mode, true);

            return new NngBooleanModel(success);
        }

        /// <summary>
        /// When saving, both the controller config and the range selection config for the selected
        /// item's LogicalId are written. The latter is written only when an item is selected.
        /// </summary>
        private static bool SetRangeSelectionMode(RangeSelectionMode mode, bool Save = true)
        {
            IXVOTRA.BLL.Controller.ControlOption opt = ServiceManager.Controller.ControlOption.Clone();
            opt.RangeSelectionMode = mode;
            // A failed SetControlOption skips both saves and returns false.
            bool success = ServiceManager.Controller.SetControlOption(opt, false);
            if (success && Save)
            {
                ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
                if (ServiceManager.Controller.SelectedControllingFuncItem != null)
                    ConfigHelper.ControllerConfigHelper.SaveRangeSlectionConfig(ServiceManager.Controller.SelectedControllingFuncItem.LogicalId);
            }
            return success;
        }


        private static NngBooleanModel SetControllerMode(NngCommMsg msg)
        {
            // Delegates with the save flag set, so the change is persisted.
            return SetControllerMode(msg, true);
        }

        /// <summary>
        /// Delegates with the save flag cleared, so the mode change is not persisted by this
        /// handler.
        /// </summary>
        private static NngBooleanModel SetControllerMode_NotSave(NngCommMsg msg)
        {
            return SetControllerMode(msg, false);
        }
    }
}
