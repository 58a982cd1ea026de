/*
 * Answers NNG controller messages for target pressure, setpoint limits, zeroing, and the direct
 * valve, pump and piston outputs of liquid and gas boards. Each handler decodes a typed model with
 * GetNngModel, acts on ServiceManager.Controller or on the LiquidControlBoard and GasControlBoard
 * singletons, and wraps the outcome in an NngResultModel or NngBooleanModel. Option changes edit
 * the object returned by ControlOption.Clone(), submit it through SetControlOption, and save
 * configuration only when that call reports success. Liquid output handlers read all seven output
 * values from live data as a tuple, overwrite the ones the request names, and send the full tuple
 * back in one board command.
 */
using System;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// 控制器通讯消息处理入口。
    /// </summary>
    internal partial class RepMgr
    {
        /// <summary>
        /// 设置压力控制的目标压力。
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <returns>设置结果</returns>
        static NngResultModel SetTarget(NngCommMsg msg)
        {
            //如果是液体控制器，要先判断压力模块是否在线
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // Liquid boards need both pressure modules online. The high module is checked
                // first, so when both are offline the caller gets IHMIsOffline, not ILMIsOffline.
                if (LiquidControlBoard.Instance.IPMH.IsOnline == false)
                {
                    return new NngResultModel(false, APIResultCode.IHMIsOffline);
                }
                if (LiquidControlBoard.Instance.IPML.IsOnline == false)
                {
                    return new NngResultModel(false, APIResultCode.ILMIsOffline);
                }
            }
            else
            {
                //如果是气体控制器，要先判断压力模块是否在线，计量模式下外置模块未联机返回ExternalModuleOffline
                if (GasControlBoard.Instance.IPMH.IsOnline == false)
                {
                    return new NngResultModel(false, APIResultCode.IHMIsOffline);
                }

                // An offline external module blocks the request only in Computerized meteorology
                // mode. In any other mode the gas path goes on with just the internal high module
                // online.
                if (GasControlBoard.Instance.IsExternalModuleOnline == false && ConfigCenter.UserConfigManager.GetControllerConfig().ControllerMeteorologyMode == MeteorologyMode.Computerized)
                {
                    return new NngResultModel(false, APIResultCode.ExternalModuleOffline);
                }
            }

            // This runs after the online checks, so a module-offline code always takes precedence
            // over a precision failure code.
            NngResultModel ret = CheckHighPrecisionPMAvailable();
            if (!ret.IsSuccess) { return ret; }

            var paras = msg.GetNngModel<NngSetTarget>();
            // NaN and both infinities are rejected with a bare failure carrying no result code,
            // before any unit lookup or controller call.
            if (double.IsNaN(paras.TargetValue) || double.IsPositiveInfinity(paras.TargetValue) || double.IsNegativeInfinity(paras.TargetValue))
            {
                return new NngResultModel(false);
            }

            // The `as` cast yields null when the id resolves to something that is not a
            // PressureUnit, and that value is what reaches SetControlInnerTarget or SetControl.
            PressureUnit pUnit = Units.GetUnitById(paras.UnitId) as PressureUnit;
            PressureType pPType = paras.PType;
            // StateStrict reaches only the regular SetControl call at the end; the expander path
            // below does not take it.
            bool StateStrict = true;

            //增益模式下，如果当前未控制，忽略有效状态。
            if (paras.setPointStrategyEnable
                && ServiceManager.Controller.ControlOption.SetPointStrategy == SetPointStrategy.Split
                && !ServiceManager.Controller.IsControlling)
            {
                // The state check is relaxed only when all three hold: the request enables the
                // strategy, the controller strategy is Split, and no control is running. If any
                // one is false, strict mode stays.
                StateStrict = false;
            }
            //液体控制器的内部目标逻辑
            if (ServiceManager.Controller.Board.IsLiquidControl && LiquidControlBoard.Instance.IPMH.IsOnline)
            {
                LiquidBoardLiveData liquidBoardLiveData = LiquidControlBoard.Instance.Livedata;
                // While the expander runs with a zero error code, or its reset has started, the
                // target goes to the inner target and the method returns here without ever
                // reaching SetControl.
                if ((liquidBoardLiveData.ExpandperExecuting && liquidBoardLiveData.ExpanderErrorCode == 0) || LiquidControlBoard.Instance.ExpanderRestIsStart)//扩容程序执行中且无错误，或扩容复位已启动
                {
                    ControllerRunningStatus alreadyCtrlStatus = ControllerRunningStatus.Unknown;
                    // The running status starts as Unknown and is filled through the ref argument.
                    // Only on success is it kept on the board as CtrlStatusBeforeExpander.
                    if (ServiceManager.Controller.SetControlInnerTarget(pPType, paras.TargetValue, pUnit, ref alreadyCtrlStatus))
                    {
                        LiquidControlBoard.Instance.CtrlStatusBeforeExpander = alreadyCtrlStatus;
                        return new NngResultModel(true);
                    }
                    return new NngResultModel(false);
                }
                else
                {
                    // Only a running expander with a positive error code refuses the target. An
                    // idle expander, or a running one with a negative code, falls through to the
                    // regular SetControl below.
                    if (liquidBoardLiveData.ExpandperExecuting && liquidBoardLiveData.ExpanderErrorCode > 0)
                    {
                        return new NngResultModel(false);
                    }
                }
            }
            //常规设置目标压力
            bool flag = ServiceManager.Controller.SetControl(pPType, paras.TargetValue, pUnit, StateStrict).IsSuccess();
            // IsSuccess() reduces SetControl's result to a bool, so this response never carries a
            // result code.
            return new NngResultModel(flag);
        }

        /// <summary>
        /// 验证高精度配压模块可用性
        /// </summary>
        private static NngResultModel CheckHighPrecisionPMAvailable()
        {
            // The result starts as success, and only a failing accuracy check replaces it.
            NngResultModel retval = new NngResultModel(true);

            Const850Config cfg = MfrConfigManager.GetProductFeatureConfig().Const850Config;
            // When the high-precision module is enabled, every check below is skipped and success
            // is returned.
            bool highPrecisionPMEnable = cfg.IsHighPrecisionPMEnabled;
            if (!highPrecisionPMEnable)
            {
                TAccuracy tempAccuracy = ServiceManager.Controller.SelectedControllingFuncItem.Range.Accuracy;
                // Only single-value accuracies are bounded; any other TAccuracy kind passes.
                // Bounds are inclusive. For example, with limits 0.01 and 0.05, an accuracy of
                // 0.005 fails, while 0.01 and 0.02 pass.
                TSingleAccuracy tSingleAccuracy = tempAccuracy as TSingleAccuracy;
                if (tSingleAccuracy != null)
                {
                    double accuracyValue = tSingleAccuracy.Value;
                    if (accuracyValue < cfg.AllowedPrecisionLowLimit || accuracyValue > cfg.AllowedPrecisionHighLimit)
                    {
                        retval = new NngResultModel(false, APIResultCode.CheckHighPrecisionPMAvailableFailure);
                    }
                }
                // The clone is only read here, to see the range selection mode; nothing is written
                // back.
                ControlOption opt = ServiceManager.Controller.ControlOption.Clone();
                if (opt.RangeSelectionMode == RangeSelectionMode.Auto)
                {
                    // In Auto mode every controllable item is checked, not just the selected one.
                    // The loop does not stop at the first failure, and any out-of-bounds item sets
                    // the Ex code, replacing a single-range failure code found above.
                    foreach (Obdalio.Business.Pressure.PressureFunctionalItem item in ServiceManager.Controller.ControlableFuncItems)
                    {
                        TSingleAccuracy myAcc = item.Range.Accuracy as TSingleAccuracy;
                        if (myAcc != null)
                        {
                            if (myAcc.Value < cfg.AllowedPrecisionLowLimit || myAcc.Value > cfg.AllowedPrecisionHighLimit)
                            {
                                retval = new NngResultModel(false, APIResultCode.CheckHighPrecisionPMAvailableFailureEx);
                            }
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// 获取目标压力信息
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <returns>目标压力信息</returns>
        static NngTargetInfo GetTargetInfo(NngCommMsg msg)
        {
            NngTargetInfo model = new NngTargetInfo();
            // This option clone is used only for the zero-input check near the end.
            ControlOption opt = ServiceManager.Controller.ControlOption.Clone();

            // The target is rounded to the controller's Decimals before becoming text; with 3
            // decimals, 101.23456 becomes 101.235. ToString uses the current culture, so the
            // decimal separator follows the host settings.
            model.TargetValueText = Math.Round(ServiceManager.Controller.TargetPressure, ServiceManager.Controller.Decimals).ToString();

            // The range comes back in its own pressure type and unit. The gas-only floor below
            // converts everything into info.PUnit so the comparison uses one unit.
            SetpointRangeCalculator.SetpointRangeInfo info = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            if (ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.Gas)//对于气体控制器才有
            {
                // Atmosphere is read as absolute kPa and converted into the range unit, so it can
                // be subtracted from the hold limit in the same unit.
                double atmos = UnitConvert(ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs(), PressureUnit.kPa, info.PUnit);
                double holdkPa = UnitConvert(45f, PressureUnit.kPa, info.PUnit);//保留45kPa(绝压)的界限
               ControllerConfig ctrlCfg = UserConfigManager.GetControllerConfig();
                // Worked example in kPa, gauge mode: with atmosphere 101.3, the hold limit is 45 −
                // 101.3 = −56.3. A calculated Lrv of −90 is raised to −56.3, while −40 is left as
                // it is.
                if (info.PType != PressureType.Absolute)
                {
                    holdkPa -= atmos;//非绝压模式下以大气压为基准换算界限
                }
                // The floor applies only in Computerized meteorology mode. Otherwise, and on every
                // liquid board, Lrv keeps the calculator's value.
                if (ctrlCfg.ControllerMeteorologyMode == MeteorologyMode.Computerized)
                {
                    if (info.Lrv < holdkPa)//下限不低于保留界限
                    {
                        info.Lrv = holdkPa;
                    }
                }
            }
            model.PType = info.PType;
            model.UnitId = info.PUnit.Id;
            model.UnitText = info.PressureUnitName;
            model.UnitCommunicationText = info.PressureUnitCommunicationText;
            model.Lrv = info.Lrv;
            model.Urv = info.Urv;
            // The floor above changes only Lrv. These unlimited bounds and the alarm bounds go out
            // exactly as the calculator produced them.
            model.LrvWithoutSetpointLimit = info.LrvWithoutSetpointLimit;
            model.UrvWithouSetpointLimit = info.UrvWithouSetpointLimit;
            model.Alarm_Lrv = info.Alarm_Lrv;
            model.Alarm_Urv = info.Alarm_Urv;

            // InputZeroEnable is only ever set to true here; when the helper rejects the range,
            // the model keeps its default value.
            if (ControllerHelper.CheckSetpointRangeInfoSupportZeroInput(opt, info))
            {
                model.InputZeroEnable = true;
            }

            return model;
        }

        /// <summary>
        /// 设置目标压力限幅。
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <returns>设置结果</returns>
        static NngBooleanModel SetTargetLimit(NngCommMsg msg)
        {
            var dto = msg.GetNngModel<NngTargetLimit>();
            // The target limits are saved only after SetControlOption accepts the new options. A
            // rejected change skips the save.
            bool result = SetTargetLimit(dto);
            if (result)
            {
                BLL.NngService.ConfigHelper.ControllerConfigHelper.SaveTargetLimitConfig();
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Edits the object returned by Clone() and submits it to SetControlOption with false as
        /// its second argument. That call's bool is the result.
        /// </summary>
        static bool SetTargetLimit(NngTargetLimit paras)
        {
            ControlOption opt = ServiceManager.Controller.ControlOption.Clone();
            opt.SetpointLimits.Enabled = paras.Enabled;

            bool result;

            PressureUnit UnitS = Units.GetUnitById(paras.UnitId) as PressureUnit;
            // Both bounds are converted from the request's unit to kPa before storing, so 1 bar
            // arrives as 100 kPa. The pressure type from the request is stored alongside each
            // value.
            double realValueLrv = UnitConvertToKPa(paras.Lrv, UnitS);
            double realValueUrv = UnitConvertToKPa(paras.Urv, UnitS);

            PressureType pType = paras.PType;
            opt.SetpointLimits.SetLowerValue(realValueLrv, pType);
            opt.SetpointLimits.SetUpperValue(realValueUrv, pType);

            result = ServiceManager.Controller.SetControlOption(opt, false);
            return result;
        }

        /// <summary>
        /// 执行控制器压力清零。
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <returns>执行结果</returns>
        static NngBooleanModel SetZero(NngCommMsg msg)
        {
            // Returns the bool from the controller's Zero call without any board or mode check of
            // its own.
            bool result = ServiceManager.Controller.Zero();
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 重置控制模块的内测零点
        /// </summary>
        /// <returns></returns>
        static NngBooleanModel SetResetCtrlModuleZero(NngCommMsg msg)
        {
            bool result = ServiceManager.Controller.ResetZero();
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 清零气体控制器的外置压力模块
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasExtPMZero(NngCommMsg msg)
        {
            bool result = SetGasExtPMZero();
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Returns false without acting for liquid boards, for absolute control, or when the
        /// external module is offline.
        /// </summary>
        static bool SetGasExtPMZero()
        {
            bool flag = false;
            //液体控制器或绝压模式下不清零外置模块。
            if (ServiceManager.Controller.Board.IsLiquidControl || ServiceManager.Controller.ControlOption.PressureType == PressureType.Absolute)
            {
                return flag;
            }
            if (GasControlBoard.Instance.IsExternalModuleOnline)
            {
                // Only the first entry of ExternalModules is zeroed; no other external module is
                // touched here.
                Obdalio.Business.PressureModule.TelveriaPressureModule gasPMP = GasControlBoard.Instance.ExternalModules[0];
                // An absolute-range module is zeroed in software, and only when both the Atm and
                // SensorTrimmed_InnerTypeAndUnit variables exist as TPressureVar. Otherwise the
                // hardware zero command is used.
                if (gasPMP.Channel.SelectedPressureFunctionalItem.InnerRange.IsAbsolute
                    && gasPMP.Channel.SelectedFunctionalItem.VarMgr["Atm"] is TPressureVar AtmVar
                    && gasPMP.Channel.SelectedFunctionalItem.VarMgr["SensorTrimmed_InnerTypeAndUnit"] is TPressureVar sensorTrimmedVar)
                {
                    // The offset is the trimmed reading minus atmosphere. For example, 101.5 kPa
                    // trimmed and 101.2 kPa Atm give a delta of 0.3 kPa, which is applied to every
                    // pressure item of the channel.
                    double delta = sensorTrimmedVar.Value_kPa - AtmVar.Value_kPa;
                    foreach (Obdalio.Business.Pressure.PressureFunctionalItem item in gasPMP.Channel.PressureFunctionalItems)
                    {
                        item.SetAbsDelta_kPa(delta);
                    }
                    // The software path reports success unconditionally once the offsets are set.
                    flag = true;
                }
                else
                {
                    // Gauge-range modules, or absolute ones missing either variable, get the
                    // device Zero command with argument 0, and its bool is returned.
                    flag = gasPMP.PMCommands.Zero(0);
                }
            }
            return flag;
        }

        /// <summary>
        /// 获取是否满足手动清零条件
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <returns></returns>
        static NngBooleanModel GetIsManaualZeroConditionMatched(NngCommMsg msg)
        {
            // Passes through the controller's own condition check without adding any board or mode
            // test.
            bool flag = ServiceManager.Controller.IsManaualZeroConditionMatched();
            return new NngBooleanModel(flag);
        }

        #region 开发中

        /// <summary>
        /// 设置自动清零。若设置成功，会保存系统设置到硬盘。
        /// </summary>
        static NngBooleanModel SetAutoZero(NngCommMsg msg)
        {
            // The request's BooleanValue becomes IsAutoZero on a clone. The controller config is
            // saved only when SetControlOption accepts it.
            NngBooleanModel mysetting = msg.GetNngModel<NngBooleanModel>();
            ControlOption opt = ServiceManager.Controller.ControlOption.Clone();
            opt.IsAutoZero = mysetting.BooleanValue;
            bool result = ServiceManager.Controller.SetControlOption(opt, false);
            if (result)
            {
                BLL.NngService.ConfigHelper.ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(result);
        }

        #endregion 开发中

        #region 液体控制器采用后台推送机制自动采集的数据

        static NngBooleanModel SetLiveDataRunningMode(NngCommMsg msg)
        {
            NngIntgerModel data = msg.GetNngModel<NngIntgerModel>();
            // Only the value 1 selects Active; 0, 2 or any other integer selects Inactive. The
            // handler reports success unconditionally.
            ServiceManager.Controller.Board.LiveDataRunningMode = data.IntgerValue == 1 ? LiveDataRunningMode.Active : LiveDataRunningMode.Inactive;
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Reads both liquid pressure modules whatever their online state. Each maximum is reported
        /// in its channel's own unit and also converted to kPa from that channel's PUnit.
        /// </summary>
        static IXVOTRA.NngComm.BusinessModel.Module.NngIPMLIPMH GetNngIPMLIPMH(NngCommMsg msg)
        {
            NngComm.BusinessModel.Module.NngIPMLIPMH result = new NngComm.BusinessModel.Module.NngIPMLIPMH();
            result.IPMH_IsOnline = LiquidControlBoard.Instance.IPMH.IsOnline;
            result.IPMH_MaxAbsValue = LiquidControlBoard.Instance.IPMH.Channel.Range.MaxAbsValue;
            result.IPMH_MaxAbsValue_KPa = UnitConvertToKPa(LiquidControlBoard.Instance.IPMH.Channel.Range.MaxAbsValue, LiquidControlBoard.Instance.IPMH.Channel.PUnit);
            result.IPML_IsOnline = LiquidControlBoard.Instance.IPML.IsOnline;
            result.IPML_MaxAbsValue = LiquidControlBoard.Instance.IPML.Channel.Range.MaxAbsValue;
            result.IPML_MaxAbsValue_KPa = UnitConvertToKPa(LiquidControlBoard.Instance.IPML.Channel.Range.MaxAbsValue, LiquidControlBoard.Instance.IPML.Channel.PUnit);
            return result;
        }

        /// <summary>
        /// Every field of the status read first is overwritten. The switching byte is replaced
        /// whole by 0x01, so any other bits set in live data are cleared, unlike
        /// SetLiquidCircuitViso, which changes bit 0 only.
        /// </summary>
        static NngBooleanModel SetBoosterReturn(NngCommMsg msg)
        {
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = 0x01;
            status.ControllerValveVinL = 1;
            status.ControllerValveVoutL = 0;
            status.ControllerValveVinH = 0;
            status.ControllerValveVoutH = 1;
            status.ControllerPumpSourceOutput = 0.5f;
            status.ControllerPistonOutput = 1;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Compared with SetBoosterReturn, the four valve values are swapped (VinL 0, VoutL 1, VinH
        /// 1, VoutH 0), and pump output is 1 instead of 0.5.
        /// </summary>
        static NngBooleanModel SetForwardPush(NngCommMsg msg)
        {
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = 0x01;
            status.ControllerValveVinL = 0;
            status.ControllerValveVoutL = 1;
            status.ControllerValveVinH = 1;
            status.ControllerValveVoutH = 0;
            status.ControllerPumpSourceOutput = 1;
            status.ControllerPistonOutput = 1;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Writes the same seven values as SetBoosterReturn and SetForwardStart.
        /// </summary>
        static NngBooleanModel SetReversePush(NngCommMsg msg)
        {
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = 0x01;
            status.ControllerValveVinL = 1;
            status.ControllerValveVoutL = 0;
            status.ControllerValveVinH = 0;
            status.ControllerValveVoutH = 1;
            status.ControllerPumpSourceOutput = 0.5f;
            status.ControllerPistonOutput = 1;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetForwardStart(NngCommMsg msg)
        {
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = 0x01;
            status.ControllerValveVinL = 1;
            status.ControllerValveVoutL = 0;
            status.ControllerValveVinH = 0;
            status.ControllerValveVoutH = 1;
            status.ControllerPumpSourceOutput = 0.5f;
            status.ControllerPistonOutput = 1;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Identical to SetForwardStart except that pump source output is 0.
        /// </summary>
        static NngBooleanModel SetForwardStop(NngCommMsg msg)
        {
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = 0x01;
            status.ControllerValveVinL = 1;
            status.ControllerValveVoutL = 0;
            status.ControllerValveVinH = 0;
            status.ControllerValveVoutH = 1;
            status.ControllerPumpSourceOutput = 0;
            status.ControllerPistonOutput = 1;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitViso(NngCommMsg msg)
        {
            NngBooleanModel dto = msg.GetNngModel<NngBooleanModel>();
            var status = GetLiquidValvesStatus();
            if (dto.BooleanValue)
            {
                // Sets or clears only bit 0 and leaves the other bits as read from live data. For
                // example, 0x06 becomes 0x07 for true, and 0x07 becomes 0x06 for false.
                status.SwitchingValve |= 0x01;
            }
            else
            {
                status.SwitchingValve &= 0xFE;
            }
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitVInL(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            // Only VinL changes; the other six fields are resent as last reported in live data.
            // The single-channel handlers below follow the same pattern.
            status.ControllerValveVinL = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitVinLAndVoutL(NngCommMsg msg)
        {
            NngListFloatModel dto = msg.GetNngModel<NngListFloatModel>();
            // At least two values are required, and a null or shorter list fails before any board
            // command. Element 0 goes to VinL, element 1 to VoutL, and any further elements are
            // ignored.
            if (dto.ListValue == null || dto.ListValue.Count < 2)
            {
                return new NngBooleanModel(false);
            }
            var status = GetLiquidValvesStatus();
            status.ControllerValveVinL = dto.ListValue[0];
            status.ControllerValveVoutL = dto.ListValue[1];
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitVOutL(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            status.ControllerValveVoutL = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitVInH(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            status.ControllerValveVinH = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitVOutH(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            status.ControllerValveVoutH = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitPumpOut(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            status.ControllerPumpSourceOutput = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLiquidCircuitPistonOut(NngCommMsg msg)
        {
            NngFloatModel dto = msg.GetNngModel<NngFloatModel>();
            var status = GetLiquidValvesStatus();
            status.ControllerPistonOutput = dto.FloatModel;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// The element names differ from those in SetLiquidValvesStatus's parameter. Tuple
        /// conversion is positional, so element order alone maps SwitchingValve to OpenCloseValves
        /// and the rest in turn.
        /// </summary>
        static (byte SwitchingValve, float ControllerValveVinL, float ControllerValveVoutL, float ControllerValveVinH, float ControllerValveVoutH, float ControllerPumpSourceOutput, float ControllerPistonOutput) GetLiquidValvesStatus()
        {
            CtrlInformationLiveData ctrlInformation = LiquidControlBoard.Instance.Livedata.CtrlInformationData;
            return (ctrlInformation.OpenCloseValves, ctrlInformation.ControlValveVinL, ctrlInformation.ControlValveVoutL, ctrlInformation.ControlValveVinH, ctrlInformation.ControlValveVoutH, ctrlInformation.PumpSourceOutput, ctrlInformation.PistonOutput);
        }

        /// <summary>
        /// All seven values go to the board in a single SetValvesStatus call, and that call's bool
        /// is the result.
        /// </summary>
        static bool SetLiquidValvesStatus((byte OpenCloseValves, float ControlValveVinL, float ControlValveVoutL, float ControlValveVinH, float ControlValveVoutH, float PumpSourceOutput, float PistonOutput) valvesStatus)
        {
            return LiquidControlBoard.Commands.SetValvesStatus(valvesStatus.OpenCloseValves, valvesStatus.ControlValveVinL, valvesStatus.ControlValveVoutL, valvesStatus.ControlValveVinH, valvesStatus.ControlValveVoutH, valvesStatus.PumpSourceOutput, valvesStatus.PistonOutput);
        }

        static NngBooleanModel SetControllerLiquidValveStatus(NngCommMsg arg)
        {
            NngControllerValveStatus dto = arg.GetNngModel<NngControllerValveStatus>();
            // All seven fields are taken from the request, so none of the live values read first
            // reach the command.
            var status = GetLiquidValvesStatus();
            status.SwitchingValve = dto.SwitchingValve;
            status.ControllerValveVinL = dto.ControllerValveVinL;
            status.ControllerValveVoutL = dto.ControllerValveVoutL;
            status.ControllerValveVinH = dto.ControllerValveVinH;
            status.ControllerValveVoutH = dto.ControllerValveVoutH;
            status.ControllerPumpSourceOutput = dto.ControllerPumpSourceOutput;
            status.ControllerPistonOutput = dto.ControllerPistonOutput;
            bool result = SetLiquidValvesStatus(status);
            return new NngBooleanModel(result);
        }

        static NngBooleanModel SetLoadExpanderProcessStartOrStop(NngCommMsg msg)
        {
            NngBooleanModel dto = msg.GetNngModel<NngBooleanModel>();
            bool result = false;
            // True starts the expander and false stops it, because the stop flag is set to the
            // inverse. Gas boards get false with nothing changed.
            if (ServiceManager.Controller.Board.IsLiquidControl)//液体控制器开始或停止扩容
            {
                LiquidControlBoard.Instance.IsBoardStopOutput = !dto.BooleanValue;
                result = true;
            }
            return new NngBooleanModel(result);
        }

        static NngControllerValveStatus GetControllerLiquidValveStatus(NngCommMsg arg)
        {
            // Besides the seven writable fields, it reports both control pressures and the pump
            // and piston speeds. It reads liquid live data without checking the board type.
            NngControllerValveStatus result = new NngControllerValveStatus();
            CtrlInformationLiveData ctrlInformation = LiquidControlBoard.Instance.Livedata.CtrlInformationData;
            result.ControllerPressurePMH = ctrlInformation.ControlPMHPressure;
            result.ControllerPressurePML = ctrlInformation.ControlPMLPressure;
            result.SwitchingValve = ctrlInformation.OpenCloseValves;
            result.ControllerValveVinL = ctrlInformation.ControlValveVinL;
            result.ControllerValveVoutL = ctrlInformation.ControlValveVoutL;
            result.ControllerValveVinH = ctrlInformation.ControlValveVinH;
            result.ControllerValveVoutH = ctrlInformation.ControlValveVoutH;
            result.ControllerPumpSourceOutput = ctrlInformation.PumpSourceOutput;
            result.ControllerPistonOutput = ctrlInformation.PistonOutput;
            result.ControllerPumpSpeed = ctrlInformation.PumpSpeed;
            result.ControllerPistonSpeed = ctrlInformation.PistonSpeed;
            return result;
        }

        /// <summary>
        /// 消息处理：设置输出到阀门
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasControlOutput_All(NngCommMsg msg)
        {
            NngComm.BusinessModel.Controller.NngGasControlOutput paras = msg.GetNngModel<NngComm.BusinessModel.Controller.NngGasControlOutput>();
            // The whole output object from the request is sent, so every channel takes the
            // request's values.
            bool result = SetGasControlOutput(paras);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 消息处理：设置VIn阀门开度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasControlOutput_VIn(NngCommMsg msg)
        {
            NngFloatModel paras = msg.GetNngModel<NngFloatModel>();
            // Starts from the object GetGasControlOutput returns and replaces only VIn, so the
            // remaining fields go back to SetGasControlOutput as returned. The VOut, pump and vent
            // handlers work the same way.
            NngComm.BusinessModel.Controller.NngGasControlOutput output = GetGasControlOutput();
            output.VIn = paras.FloatModel;
            bool result = SetGasControlOutput(output);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 消息处理：VOut阀门开度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasControlOutput_VOut(NngCommMsg msg)
        {
            NngFloatModel paras = msg.GetNngModel<NngFloatModel>();
            NngComm.BusinessModel.Controller.NngGasControlOutput output = GetGasControlOutput();
            output.VOut = paras.FloatModel;
            bool result = SetGasControlOutput(output);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 消息处理：设置Pump 开度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasControlOutput_Pump(NngCommMsg msg)
        {
            NngFloatModel paras = msg.GetNngModel<NngFloatModel>();
            NngComm.BusinessModel.Controller.NngGasControlOutput output = GetGasControlOutput();
            output.Pump = paras.FloatModel;
            bool result = SetGasControlOutput(output);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 消息处理：设置放气阀
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetGasControlOutput_Vent(NngCommMsg msg)
        {
            NngBooleanModel paras = msg.GetNngModel<NngBooleanModel>();
            NngComm.BusinessModel.Controller.NngGasControlOutput output = GetGasControlOutput();
            // The vent is set from a bool, while the other gas outputs take float values.
            output.VVent = paras.BooleanValue;
            bool result = SetGasControlOutput(output);
            return new NngBooleanModel(result);
        }

        #endregion 液体控制器采用后台推送机制自动采集的数据
    }
}
