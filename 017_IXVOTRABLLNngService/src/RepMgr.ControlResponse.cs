/*
 * Handles controller-related request messages. Each handler unpacks a typed model from the
 * incoming NngCommMsg, acts on the shared ServiceManager.Controller, ServiceManager.ManualStep or
 * the config managers, and answers with a result model. Most option setters follow one pattern:
 * clone the current ControlOption, change the copy, apply it with SetControlOption(option, false),
 * and persist the matching config section only if the apply succeeded. A rejected option therefore
 * never reaches storage. Pressure inputs are converted to kPa and clamped to limits from the
 * special board feature config. Manual stepping keeps its step size and point lists in kPa in user
 * config, and rebuilds ServiceManager.ManualStep when the mode or the active custom points change.
 */
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region Controller Response

        /// <summary>
        /// Switches the controller working pattern and loads the slew rate and stability settings
        /// that belong to it. isSave decides whether a successful change is also written to the
        /// controller config. Any pattern other than Fast, Standard or Advanced changes only
        /// ControllerMode and keeps the existing slew rate and stability values.
        /// </summary>
        private static NngBooleanModel SetControllerMode(NngCommMsg msg, bool isSave)
        {
            var message = msg.GetNngModel<NngStringModel>();
            // Enum.TryParse also accepts numeric strings such as "7", which parse to values that
            // have no named member. The IsDefined check below rejects those, so only real pattern
            // values get through.
            if (!Enum.TryParse(message.StringValue, out ControlWorkingPattern controlWorkingPattern))
            {
                return new NngBooleanModel(false);
            }
            if (!Enum.IsDefined(controlWorkingPattern))
            {
                return new NngBooleanModel(false);
            }
            // Fast and Standard take fixed limits from the board feature config. Both enable
            // slew-rate limiting at the board's upper rate and express stability as a percent of
            // full scale. They differ only in the percent tolerance and the settle time.
            var speciaConf = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var option = ServiceManager.Controller.ControlOption.Clone();
            option.ControllerMode = controlWorkingPattern;
            if (controlWorkingPattern == ControlWorkingPattern.Fast)
            {
                option.ControlSlewRateOption.Set(true, speciaConf.ControlRateUpper_kPaPreSecond);
                option.StabilityOption.IsStabilityValueInPercent = true;
                option.StabilityOption.StablilityToleranceByFSPercent = speciaConf.FastModeStabilityInPercent;
                option.StabilityOption.StabilityTimeSeconds = speciaConf.FastModeStabilitySeconds;
            }
            else if (controlWorkingPattern == ControlWorkingPattern.Standard)
            {
                option.ControlSlewRateOption.Set(true, speciaConf.ControlRateUpper_kPaPreSecond);
                option.StabilityOption.IsStabilityValueInPercent = true;
                option.StabilityOption.StablilityToleranceByFSPercent = speciaConf.StandardModeStabilityInPercent;
                option.StabilityOption.StabilityTimeSeconds = speciaConf.StandardModeStablilitySeconds;
            }
            else if (controlWorkingPattern == ControlWorkingPattern.Advanced)
            {
                // Advanced mode restores the user's saved settings instead of the board defaults.
                // A SlewRateType of 0 turns on the first flag of the slew-rate option. The
                // stability value is converted to kPa from its stored unit, while the percent
                // tolerance is copied as-is.
                var slewRateCof = UserConfigManager.GetControllerSlewRateConfig();
                option.ControlSlewRateOption.Set(slewRateCof.SlewRateType == 0, slewRateCof.SlewRatekPaPerSeconds);

                var stabilityCof = UserConfigManager.GetControllerStabilityConfig();
                option.StabilityOption.IsStabilityValueInPercent = stabilityCof.IsStabilityValueInPercent;
                option.StabilityOption.StablilityToleranceByFSPercent = stabilityCof.StabilityValueInPercent;
                var kPa = UnitConvertToKPa(stabilityCof.StabilityValue, stabilityCof.StabilityUnit as PressureUnit);
                option.StabilityOption.StablilityValuekPaInSingleSide = kPa;
                option.StabilityOption.StabilityTimeSeconds = stabilityCof.StabilityTimeSeconds;
            }
            // Works on a clone, so a rejected option leaves the live ControlOption unchanged.
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re && isSave)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(re);
        }



        /// <summary>
        /// Changes the pressure type only while the controller is Closed or in Error, and only if
        /// the product config allows pressure type changes. In every other case it returns false
        /// and changes nothing.
        /// </summary>
        private static NngBooleanModel SetPressureType(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngSetPType>();
            bool re = false;
            if (ServiceManager.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.Closed
               || ServiceManager.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.Error)
            {
                var prodFeatCof = MfrConfigManager.GetProductFeatureConfig();
                if (prodFeatCof.IsSupportPressureTypeChange)
                {
                    // A running or checking auto-step sequence is stopped first, so it does not go
                    // on under a pressure type it was not built for.
                    if (AutoStepManager.Instance.RunningState == AutoStepRunningState.Started
                    || AutoStepManager.Instance.RunningState == AutoStepRunningState.Checking)
                    {
                        AutoStepManager.Instance.Stop();
                    }

                    var pType = message.PType;
                    var option = ServiceManager.Controller.ControlOption.Clone();
                    option.PressureType = pType;
                    re = ServiceManager.Controller.SetControlOption(option, false);
                    // After a successful change the config is saved and the process statistics are
                    // reset, so figures gathered under the old pressure type do not mix with the
                    // new ones.
                    if (re)
                    {
                        ControllerConfigHelper.SaveControllerConfig();
                        //重置Statistics
                        var _sta = (ProcessFunction)ServiceManager.Controller.Statistics;
                        _sta?.Reset();
                    }
                }
            }
            else
            {
                re = false;
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Sets the control slew rate, but only in Advanced mode. In the other modes the rate is
        /// fixed by SetControllerMode, so the request returns false.
        /// </summary>
        private static NngBooleanModel SetSlewRate(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngSlewRate>();
            var speciaConf = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var option = ServiceManager.Controller.ControlOption.Clone();

            if (option.ControllerMode != ControlWorkingPattern.Advanced)
            {
                return new NngBooleanModel(false);
            }

            // Two conversions bring the rate to kPa per second. The first converts the time base
            // to per second, the second converts the pressure unit to kPa. The result is then
            // clamped to the board's lower and upper rate. For example, with board limits of 0.1
            // and 50, a request that works out to 80 kPa/s is stored as 50.
            var kPaValue = UnitConvert(message.SlewRateValuePerTime, Units.GetUnitById(message.RateUnitId), RateUnit._1_s);
            var kPa = UnitConvertToKPa(kPaValue, Units.GetUnitById(message.PressureUnitId) as PressureUnit);
            if (kPa < speciaConf.ControlRateLower_kPaPreSecond)
            {
                kPa = speciaConf.ControlRateLower_kPaPreSecond;
            }
            if (kPa > speciaConf.ControlRateUpper_kPaPreSecond)
            {
                kPa = speciaConf.ControlRateUpper_kPaPreSecond;
            }
            // A SlewRateType of 0 sets the first flag of the rate option to true. Any other type
            // value sets it to false, but the clamped rate is stored either way.
            option.ControlSlewRateOption.Set(message.SlewRateType == 0, kPa);
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re)
            {
                ControllerConfigHelper.SaveSlewRateConfig();
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Converts and clamps the rate the same way as SetSlewRate, but writes VentSlewRateOption
        /// and has no controller mode check. It can therefore be changed in Fast and Standard modes
        /// as well.
        /// </summary>
        private static NngBooleanModel SetVentSlewRate(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngSlewRate>();
            var speciaConf = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var option = ServiceManager.Controller.ControlOption.Clone();
            var kPaValue = UnitConvert(message.SlewRateValuePerTime, Units.GetUnitById(message.RateUnitId), RateUnit._1_s);
            var kPa = UnitConvertToKPa(kPaValue, Units.GetUnitById(message.PressureUnitId) as PressureUnit);
            if (kPa < speciaConf.ControlRateLower_kPaPreSecond)
            {
                kPa = speciaConf.ControlRateLower_kPaPreSecond;
            }
            if (kPa > speciaConf.ControlRateUpper_kPaPreSecond)
            {
                kPa = speciaConf.ControlRateUpper_kPaPreSecond;
            }
            option.VentSlewRateOption.Set(message.SlewRateType == 0, kPa);
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re)
            {
                ControllerConfigHelper.SaveVentSlewRateConfig();
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Forces the vent slew rate to the board's upper rate limit with the first flag set. The
        /// message content is ignored. Nothing is saved, so the stored vent rate config stays as it
        /// was and is available to reload later.
        /// </summary>
        private static NngBooleanModel SetVentSlewRate_Max_NotSave(NngCommMsg msg)
        {
            var speciaConf = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var option = ServiceManager.Controller.ControlOption.Clone();
            var kPa = speciaConf.ControlRateUpper_kPaPreSecond;
            option.VentSlewRateOption.Set(true, kPa);
            var re = ServiceManager.Controller.SetControlOption(option, false);
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Sets the automatic vent pressure. The value arrives in any pressure unit and is stored
        /// in kPa. The config is saved only if the controller accepts the option.
        /// </summary>
        private static NngBooleanModel SetVentPressure(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngVentPressure>();
            var value = UnitConvertToKPa(message.VentPressureValue, Units.GetUnitById(message.UnitId) as PressureUnit);
            if (message.PType == PressureType.Sealed)
            {
                // Sealed values arrive offset by 100 kPa, removed after conversion to kPa. The same
                // 100 is added back in GetCustomStepPointsSetting and removed in SetCustomStepPoints,
                // so the three places must stay in step.
                value = value - 100;
            }

            var option = ServiceManager.Controller.ControlOption.Clone();
            option.AutoVentPressurekPa = value;
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Sets the stability criteria, but only in Advanced mode, since Fast and Standard take
        /// fixed values in SetControllerMode. The percent tolerance, the single-side kPa value and
        /// the settle time are each clamped to the board's limits before being applied. The percent
        /// and kPa values are both stored, and IsStabilityValueInPercent selects which one is used.
        /// </summary>
        private static NngBooleanModel SetStability(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngStability>();

            var option = ServiceManager.Controller.ControlOption.Clone();
            if (option.ControllerMode != ControlWorkingPattern.Advanced)
            {
                return new NngBooleanModel(false);
            }
            var speciaConf = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var val = message.StabilityValueInPercent;

            // Percent tolerance is clamped to the board range. For example, with limits 0.01 to 1,
            // an input of 5 becomes 1 and an input of 0 becomes 0.01.
            if (val < speciaConf.StabilityInPercentLower)
            {
                val = speciaConf.StabilityInPercentLower;
            }
            if (val > speciaConf.StabilityInPercentUpper)
            {
                val = speciaConf.StabilityInPercentUpper;
            }


            var kPaValue = UnitConvertToKPa(message.StabilityValue, Units.GetUnitById(message.StabilityUnitId) as PressureUnit);
            // The lower check uses <= while the upper check uses >, so a value exactly at the
            // lower limit is also moved off that limit.
            if (kPaValue <= speciaConf.StabilityValueInSingleSideLower_kPa)
            {
                kPaValue = speciaConf.StabilityValueInSingleSideLower_kPa + 0.1 * ServiceManager.Controller.Decimals;
            }
            if (kPaValue > speciaConf.StabilityValueInSingleSideUpper_kPa)
            {
                kPaValue = speciaConf.StabilityValueInSingleSideUpper_kPa;
            }

            // The clamped settle time is written back into the message model and then copied into
            // the option below.
            if (message.StabilityTime < speciaConf.StabilitySecondLower)
            {
                message.StabilityTime = speciaConf.StabilitySecondLower;
            }
            if (message.StabilityTime > speciaConf.StabilitySecondUpper)
            {
                message.StabilityTime = speciaConf.StabilitySecondUpper;
            }

            option.StabilityOption.IsStabilityValueInPercent = message.IsStabilityValueInPercent;
            option.StabilityOption.StablilityToleranceByFSPercent = val;
            option.StabilityOption.StablilityValuekPaInSingleSide = kPaValue;
            option.StabilityOption.StabilityTimeSeconds = message.StabilityTime;
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re)
            {
                ControllerConfigHelper.SaveStabilityConfig();
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Replaces the list of auxiliary info item ids shown with the controller output. The ids
        /// are stored as received, with no checks on content or duplicates.
        /// </summary>
        private static NngBooleanModel SetOperationInfo(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngSetExtendInfo>();
            var option = ServiceManager.Controller.ControlOption.Clone();
            option.AuxiliaryInfo = message.ExtendInfoIds;
            var re = ServiceManager.Controller.SetControlOption(option, false);
            if (re)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Resets the process statistics and the board switch-action state together. It always
        /// returns true, because nothing here reports failure.
        /// </summary>
        private static NngBooleanModel SetOperationInfoReset(NngCommMsg msg)
        {
            var _sta = (ProcessFunction)ServiceManager.Controller.Statistics;
            _sta?.Reset();
            ServiceManager.Controller.Board.SwitchAction.Reset();
            return new NngBooleanModel(true);
        }

        #region ManualStepMode

        /// <summary>
        /// Returns the allowed step-size range for value stepping, in the controller's current
        /// unit. URV is the full width of the setpoint range and LRV is one unit of the last shown
        /// digit. For example, a range of -100 to 700 with Decimals 2 gives URV 800 and LRV 0.01.
        /// </summary>
        private static NngRange GetValueStepModeRange(NngCommMsg msg)
        {
            var re = new NngRange();

            var range = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            re.URV = Math.Abs(range.Urv - range.Lrv);
            re.LRV = Math.Pow(10, ServiceManager.Controller.Decimals * -1);
            re.UnitId = ServiceManager.Controller.PressureUnit.Id;
            re.UnitText = ServiceManager.Controller.PressureUnitName;
            re.UnitCommunicationText = ServiceManager.Controller.PressureUnitCommunicationName;
            return re;
        }

        /// <summary>
        /// Stores the value-mode step size in kPa in the user config. If the current manual step is
        /// a ValueStep, it also updates that step live, in the controller unit and rounded to the
        /// controller's Decimals.
        /// </summary>
        private static NngBooleanModel SetValueStepModeStep(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngValueModeStepValue>();
            var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
            var controller = ServiceManager.Controller;
            var punit = Units.GetUnitById(message.PressureUnitId) as PressureUnit;
            var re = false;
            // Only a unit other than PressureUnit.Empty is accepted. Otherwise the config is left
            // unchanged and false is returned.
            if (punit != PressureUnit.Empty)
            {
                manualStepConfig.ValueModeStepValueKPa = UnitConvertToKPa(message.StepValue, punit);
                UserConfigManager.SetControllerManualStepConfig(manualStepConfig);
                if (ServiceManager.ManualStep.ManualStep is ValueStep valStep)
                {
                    var step = Math.Round(UnitConvert(message.StepValue, punit, ServiceManager.Controller.PressureUnit), controller.Decimals);
                    valStep.SetStep(step);
                }
                re = true;
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Returns the active custom point set for display. Each point is converted from stored kPa
        /// into the controller's unit and rounded to its Decimals. Points outside the current
        /// setpoint range are still returned, but are marked not enabled.
        /// </summary>
        private static NngCustomStepPointsSetting GetCustomStepPointsSetting(NngCommMsg msg)
        {
            var re = new NngCustomStepPointsSetting();

            var range = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            re.LRV = range.Lrv;
            re.URV = range.Urv;
            re.PType = ServiceManager.Controller.ControlOption.PressureType;
            var unit = ServiceManager.Controller.PressureUnit;
            re.UnitId = unit.Id;
            re.UnitText = ServiceManager.Controller.PressureUnitName;

            re.Decimals = ServiceManager.Controller.Decimals;

            var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
            // A null or empty point list gives no points. The reset to 0 is only applied to the
            // returned copy and is not saved.
            if (manualStepConfig.CustomPointIndex >= manualStepConfig.CustomPoints_kPa?.Count || manualStepConfig.CustomPointIndex < 0)
            {
                manualStepConfig.CustomPointIndex = 0;
            }
            var customPoints = manualStepConfig.CustomPoints_kPa?.Count > 0 ? manualStepConfig.CustomPoints_kPa[manualStepConfig.CustomPointIndex] : null;
            // For Sealed pressure, 100 is added before the conversion from kPa. A stored point of
            // 0 kPa then converts as 100 kPa.
            if (customPoints?.Count > 0)
            {
                foreach (var item in customPoints)
                {
                    var val = item;
                    if (re.PType == PressureType.Sealed)
                    {
                        val += 100;
                    }
                    var point = new NngPoint();
                    point.PointValue = Math.Round(UnitConvertFromKPa(val, unit), re.Decimals);
                    point.IsEnable = point.PointValue >= re.LRV && point.PointValue <= re.URV;
                    re.Points.Add(point);
                }
            }
            return re;
        }

        /// <summary>
        /// Replaces the active custom point set with the given points, converted to kPa. It returns
        /// false only when the unit cannot be resolved or no points are sent. Otherwise the config
        /// is saved and the result is true.
        /// </summary>
        public static NngBooleanModel SetCustomStepPoints(NngCommMsg msg)
        {
            var re = false;
            var message = msg.GetNngModel<NngCustomStepPoints>();
            var unit = Units.GetUnitById(message.UnitId) as PressureUnit;

            if (unit != null && message.Points.Count > 0)
            {
                var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
                var newPoints_kPa = new List<double>();
                foreach (var item in message.Points)
                {
                    var val = UnitConvertToKPa(item, unit);
                    if (message.PType == PressureType.Sealed)
                    {
                        val -= 100;
                    }
                    newPoints_kPa.Add(val);
                }

                // Makes sure a list of point sets exists and that CustomPointIndex addresses a
                // valid entry. An out-of-range index falls back to the first set, and a missing or
                // empty list gets one empty set, so the indexing below cannot go out of bounds.
                if (manualStepConfig.CustomPoints_kPa?.Count > 0)
                {
                    if (manualStepConfig.CustomPointIndex >= (manualStepConfig.CustomPoints_kPa?.Count ?? 0) || manualStepConfig.CustomPointIndex < 0)
                    {
                        manualStepConfig.CustomPointIndex = 0;
                    }
                }
                else
                {
                    manualStepConfig.CustomPoints_kPa = new List<List<double>> { new List<double>() };
                    manualStepConfig.CustomPointIndex = 0;
                }
                var isChange = false;
                // The new points count as a change when their count differs from the stored set or
                // any value differs exactly. For example, changing stored points [0, 50] to [0,
                // 50, 100] is a change, while sending [0, 50] again is not.
                if (manualStepConfig.CustomPoints_kPa[manualStepConfig.CustomPointIndex].Count == newPoints_kPa.Count)
                {
                    for (int i = 0; i < newPoints_kPa.Count; i++)
                    {
                        if (manualStepConfig.CustomPoints_kPa[manualStepConfig.CustomPointIndex][i] != newPoints_kPa[i])
                        {
                            isChange = true;
                        }
                    }
                }
                else
                {
                    isChange = true;
                }

                //切换当前的测试点
                manualStepConfig.CustomPoints_kPa[manualStepConfig.CustomPointIndex] = newPoints_kPa;
                // The manual step manager is rebuilt only when the points really changed and
                // Custom mode is active. Rebuilding it when nothing changed would needlessly
                // discard the current stepping position.
                if (isChange && manualStepConfig.ManualStepMode == StepMode.Custom)
                {
                    ServiceManager.ManualStep = ManualStepConfigHelper.GetManualStepManager(manualStepConfig);
                }
                UserConfigManager.SetControllerManualStepConfig(manualStepConfig);
                re = true;
            }
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Moves the manual step one point or one step down. It first requires the high-precision
        /// pressure module check to pass, and returns that check's result if it fails. In Custom
        /// mode it steps through the stored points. In any other mode with a ValueStep it subtracts
        /// the saved step size from the current target pressure.
        /// </summary>
        private static NngResultModel SetMoveToThePrevious(NngCommMsg msg)
        {

            var highPrecisionPM = CheckHighPrecisionPMAvailable();
            if (!highPrecisionPM.IsSuccess)
            {
                return highPrecisionPM;
            }
            var controller = ServiceManager.Controller;
            var range = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
            var re = false;
            switch (ServiceManager.ManualStep.ManualStepMode)
            {
                case StepMode.Custom:
                    if (ServiceManager.ManualStep.ManualStep is CustomStep customStep)
                    {
                        var val = UnitConvertFromKPa(customStep.PreviousPoint, controller.PressureUnit);
                        // A previous point outside the setpoint range is not applied. The point
                        // index is still moved with SetPointIndexPrevious, and an exceed result
                        // carries the rejected value in the controller's unit.
                        if (val < range.Lrv || val > range.Urv)
                        {
                            customStep.SetPointIndexPrevious();
                            return new NngResultModel(false, APIResultCode.ManualSteItemsetExceed,
                            new string[] { val.ToString(ServiceManager.DoubleToStrFormat) });
                        }
                        re = ServiceManager.ManualStep.ManualStep.MoveToThePrevious();
                    }
                    break;
                default:
                    if (ServiceManager.ManualStep.ManualStep is ValueStep valueStep)
                    {
                        //还原数值型步进设定
                        var step = Math.Round(UnitConvertFromKPa(manualStepConfig.ValueModeStepValueKPa, controller.PressureUnit), controller.Decimals);
                        var urvLrv = Math.Abs(range.Urv - range.Lrv);
                        var stepMin = Math.Pow(10, ServiceManager.Controller.Decimals * -1);


                        if (step > urvLrv)
                            step = urvLrv;
                        if (step < stepMin)
                            step = stepMin;
                        if (valueStep.StepValue != step)
                            valueStep.SetStep(step);

                        var stepPoint = Math.Round(controller.TargetPressure - step, controller.Decimals);
                        // Going below Lrv is allowed in one case only: the new point is exactly 0
                        // kPa and the range supports a zero input. For example, with Lrv 10,
                        // target 10 and step 10 the result is 0, which passes only if zero input
                        // is supported. Otherwise the exceed code is returned with the rejected
                        // point.
                        if (stepPoint < range.Lrv)
                        {
                            var stepPoint_kPa = UnitConvertToKPa(stepPoint, controller.PressureUnit);
                            ControlOption option = ServiceManager.Controller.ControlOption.Clone();
                            if (stepPoint_kPa.IsEqual(0) && ControllerHelper.CheckSetpointRangeInfoSupportZeroInput(option, range))
                            {
                                //判断step是否在支持的范围内。
                                re = valueStep.SetCurrent(controller.PressureUnit, controller.TargetPressure).SetStep(step).MoveToThePrevious();
                            }
                            else
                                return new NngResultModel(false, APIResultCode.ManualSteItemsetExceed,
                                    new string[] { stepPoint.ToString(ServiceManager.DoubleToStrFormat) });
                        }
                        else
                        {
                            re = valueStep.SetCurrent(controller.PressureUnit, controller.TargetPressure).SetStep(step).MoveToThePrevious();
                        }
                    }
                    break;
            }
            return new NngResultModel(re);
        }

        /// <summary>
        /// Mirrors SetMoveToThePrevious in the upward direction. The same module check comes first.
        /// Custom mode checks NextPoint against the range, and value mode adds the clamped step to
        /// the target pressure and checks the result against Urv.
        /// </summary>
        private static NngResultModel SetMoveToTheNext(NngCommMsg msg)
        {
            var highPrecisionPM = CheckHighPrecisionPMAvailable();
            if (!highPrecisionPM.IsSuccess)
            {
                return highPrecisionPM;
            }
            var controller = ServiceManager.Controller;
            var range = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
            var re = false;
            switch (ServiceManager.ManualStep.ManualStepMode)
            {
                case StepMode.Custom:
                    if (ServiceManager.ManualStep.ManualStep is CustomStep customStep)
                    {
                        var val = UnitConvertFromKPa(customStep.NextPoint, controller.PressureUnit);
                        if (val < range.Lrv || val > range.Urv)
                        {
                            customStep.SetPointIndexNext();
                            return new NngResultModel(false, APIResultCode.ManualSteItemsetExceed,
                            new string[] { val.ToString(ServiceManager.DoubleToStrFormat) });
                        }
                        re = ServiceManager.ManualStep.ManualStep.MoveToTheNext();
                    }
                    break;
                default:
                    if (ServiceManager.ManualStep.ManualStep is ValueStep valueStep)
                    {
                        //还原数值型步进设定
                        var step = Math.Round(UnitConvertFromKPa(manualStepConfig.ValueModeStepValueKPa, controller.PressureUnit), controller.Decimals);
                        var urvLrv = Math.Abs(range.Urv - range.Lrv);
                        var stepMin = Math.Pow(10, ServiceManager.Controller.Decimals * -1);
                        if (step > urvLrv)
                            step = urvLrv;
                        if (step < stepMin)
                            step = stepMin;
                        if (valueStep.StepValue != step)
                            valueStep.SetStep(step);

                        var stepPoint = Math.Round(controller.TargetPressure + step, controller.Decimals);
                        // Past Urv the step is still allowed only when the new point equals 0 kPa
                        // and zero input is supported. Otherwise an exceed result with the
                        // rejected point is returned.
                        if (stepPoint > range.Urv)
                        {
                            var stepPoint_kPa = UnitConvertToKPa(stepPoint, controller.PressureUnit);
                            ControlOption option = ServiceManager.Controller.ControlOption.Clone();
                            if (stepPoint_kPa.IsEqual(0) && ControllerHelper.CheckSetpointRangeInfoSupportZeroInput(option, range))
                            {
                                //判断step是否在支持的范围内。
                                re = valueStep.SetCurrent(controller.PressureUnit, controller.TargetPressure).SetStep(step).MoveToTheNext();
                            }
                            else
                                return new NngResultModel(false, APIResultCode.ManualSteItemsetExceed,
                                    new string[] { stepPoint.ToString(ServiceManager.DoubleToStrFormat) });
                        }
                        else
                        {
                            re = valueStep.SetCurrent(controller.PressureUnit, controller.TargetPressure).SetStep(step).MoveToTheNext();
                        }
                    }
                    break;
            }
            return new NngResultModel(re);
        }

        /// <summary>
        /// Switches the manual step mode from an integer message. The manager is rebuilt and the
        /// config saved only when the mode actually differs. A request for the current mode returns
        /// true without rebuilding, so its stepping position is kept.
        /// </summary>
        private static NngBooleanModel SetManualStepMode(NngCommMsg msg)
        {
            var manualStepConfig = UserConfigManager.GetControllerManualStepConfig();
            var controllerInfo = ServiceManager.Controller;
            var message = msg.GetNngModel<NngIntgerModel>();
            // The integer is turned into a string so Enum.TryParse can read it as a number. Since
            // any integer parses, IsDefined then rejects numbers with no named StepMode.
            if (Enum.TryParse(message.IntgerValue.ToString(), out StepMode stepMode))
            {
                if (Enum.IsDefined(stepMode))
                {
                    if (ServiceManager.ManualStep.ManualStepMode != stepMode)
                    {
                        manualStepConfig.ManualStepMode = stepMode;
                        ServiceManager.ManualStep = ManualStepConfigHelper.GetManualStepManager(manualStepConfig);
                        UserConfigManager.SetControllerManualStepConfig(manualStepConfig);
                    }
                    return new NngBooleanModel(true);
                }
            }
            return new NngBooleanModel(false);
        }

        #endregion


        /// <summary>
        /// Sends the diagnostic item byte straight to the liquid board's command set. There is no
        /// check here of which board is installed.
        /// </summary>
        private static NngBooleanModel SetProcessDiagnosticItem(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngByteModel>();
            bool re = LiquidControlBoard.Commands.SetProcessDiagnosticItem(message.ByteValue);
            return new NngBooleanModel(re);
        }

        /// <summary>
        /// Returns the process test status and text for the test type in the message byte. A result
        /// is filled in only when the installed board is a LiquidControlBoard. Otherwise a
        /// default-constructed model is returned.
        /// </summary>
        private static NngProcessDiagnosticMessages GetProcessDiagnosticMessages(NngCommMsg msg)
        {
            var message = msg.GetNngModel<NngByteModel>();
            var re = new NngProcessDiagnosticMessages();
            if (ServiceManager.Controller.Board is LiquidControlBoard)
            {
                re.DiagnosticResult = LiquidControlBoard.Instance.GetProcessTestStatus((ControllerProcessTestType)message.ByteValue, out string val);
                re.DiagnosticMessage = val;
            }
            return re;
        }

        /// <summary>
        /// Reports the duty ratio of fan 1 and the fan running mode. Any system mode other than
        /// Auto is reported as Manual.
        /// </summary>
        private static NngFanInfo GetFanInfo(NngCommMsg msg)
        {
            var fanInfo = new NngFanInfo();
            FanManager.GetFan1DutyRatio(out float pwm);
            fanInfo.FanRatio = pwm;
            fanInfo.FanRunningMode = FanManager.RunningMode == FanManager.SystemFanRunningMode.Auto
                ? NngFanRunningMode.Auto : NngFanRunningMode.Manual;
            return fanInfo;
        }

        #endregion
    }
}
