/*
 * Serves request messages for automatic pressure stepping and for error-calculation module ranges,
 * as part of the partial RepMgr class. The InitHandler methods bind method names to static
 * handlers on RepService. Each handler reads its parameter model from the message, works on the
 * shared AutoStepManager singleton, ServiceManager.Controller and the saved user auto-step config,
 * then returns a result model. The saved config holds pressures in kPa, with 100 subtracted in
 * gauge mode. Values sent to and from the client are in the controller unit or in a unit picked by
 * id. SetAutoStepOption writes settings to the config and the manager, and AutoStepStart rebuilds
 * the option from the saved config before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Message.NNG.CommMsg;
using IXVOTRA.Common.Enum;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Business.Pressure;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.BLL.Controller.Calculator;
using Obdalio.DotNetEx;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        #region 自动步进

        /// <summary>
        /// Binds each auto-step method name to its handler; until this runs, RepService has nothing
        /// to dispatch for these names.
        /// </summary>
        private static void InitHandler_APP_AutoStep()
        {
            #region Action
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_EnterAutoStep, EnterAutoStep);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_ExitAutoStep, ExitAutoStep);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_GetAutoStepSetting, GetAutoStepSettting);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_SetAutoStepOption, SetAutoStepOption);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Start, AutoStepStart);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Pause, AutoStepPause);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Continue, AutoStepContinue);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Stop, AutoStepStop);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Next, AutoStepNext);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_Previous, AutoStepPrevious);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_CalculateAutoStepPoints, GetCalculateAutoStepPoints);
            RepService.RegisterMessageHandler(MethodName.APP_AutoStep_CustomAutoStepPoints, SetCustomAutoStepPoints);
            #endregion
        }

        static NngBooleanModel EnterAutoStep(NngCommMsg msg)
        {
            // A run that is neither Stoped nor Unprepared is stopped first, so the config reload
            // below cannot replace the option of a run still in progress.
            if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Stoped
                && AutoStepManager.Instance.RunningState != AutoStepRunningState.Unprepared)
            {
                AutoStepManager.Instance.Stop();
            }
            // The reload happens after the stop and before the flag is set, so the flag goes up
            // only once fresh config is loaded.
            ConfigHelper.AutoStepConfigHelper.LoadAutoStepConfig();
            ServiceManager.IsAutoStepRunning = true;
            return new NngBooleanModel(true);
        }

        static NngBooleanModel ExitAutoStep(NngCommMsg msg)
        {
            // Only clears the flag; a run already started is not stopped here.
            ServiceManager.IsAutoStepRunning = false;
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Builds the settings view for the client, with every pressure in the controller's current
        /// unit and rounded to the controller's decimals. Range limits come from the manager's
        /// option, the step value from the saved config in kPa, and the points from
        /// GetNngAutoStepPointCollections.
        /// </summary>
        static NngAutoStepSettting GetAutoStepSettting(NngCommMsg msg)
        {
            NngAutoStepSettting r = new NngAutoStepSettting();
            NngAutoStepOption option = new NngAutoStepOption();

            AutoStepConfig cfg = UserConfigManager.GetAutoStepConfig();

            //获取单位
            PressureUnit pUnit = ServiceManager.Controller.PressureUnit;

            //获取当前参数
            AutoStepOption autoStepOption = AutoStepManager.Instance.Option;

            // The range mode, selected range and display format describe the controller's live
            // state, not the saved config.
            option.RangeSelectionMode = ServiceManager.Controller.ControlOption.RangeSelectionMode;
            option.SelectedRangeLogicalId = ServiceManager.Controller.SelectedControllingFuncItem.LogicalId;
            option.Digits = ServiceManager.Controller.Digits;
            option.Decimals = ServiceManager.Controller.Decimals;
            option.PUnitId = pUnit.Id;
            option.PUnitName = ServiceManager.Controller.PressureUnitName;
            option.PType = ServiceManager.Controller.PressureType;


            option.TravelMode = autoStepOption.TravelMode;
            option.Cycles = autoStepOption.Cycles;
            option.DwellTimeSeconds = autoStepOption.DwellTimeSeconds;
            option.CyclesIntervalTimeSeconds = autoStepOption.CyclesIntervalTimeSeconds;

            option.StepMode = autoStepOption.StepMode;
            option.RunningStatusWhenFinished = cfg.RunningStatusWhenFinished;

            //获取量程范围
            SetpointRangeCalculator.SetpointRangeInfo curFunctionItemRange = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            // The control range is the setpoint range of the selected functional item, converted
            // from its own unit so that both range pairs share one unit.
            option.ControlRangeLower = Math.Round(UnitConvert(curFunctionItemRange.Lrv, curFunctionItemRange.PUnit, pUnit), option.Decimals);
            option.ControlRangeUpper = Math.Round(UnitConvert(curFunctionItemRange.Urv, curFunctionItemRange.PUnit, pUnit), option.Decimals);
            option.RangeLower = Math.Round(UnitConvert(autoStepOption.RangeLower, autoStepOption.RangeUnit, ServiceManager.Controller.PressureUnit), option.Decimals);
            option.RangeUpper = Math.Round(UnitConvert(autoStepOption.RangeUpper, autoStepOption.RangeUnit, ServiceManager.Controller.PressureUnit), option.Decimals);
            // An end outside the control range falls back to the matching control limit. For
            // example, with control range 0..100, a saved lower of -10 becomes 0 and a saved upper
            // of 250 becomes 100.
            if (option.RangeLower.IsLess(option.ControlRangeLower) || option.RangeLower.IsGreater(option.ControlRangeUpper))
                option.RangeLower = option.ControlRangeLower;
            // An upper end below the control lower limit also resets to the control upper limit,
            // not the lower one, so the span stays positive in that case.
            if (option.RangeUpper.IsGreater(option.ControlRangeUpper) || option.RangeUpper.IsLess(option.ControlRangeLower))
                option.RangeUpper = option.ControlRangeUpper;


            option.PointCount = cfg.PointCount;
            option.PercentValue = cfg.PercentValue;

            // The saved step is converted from kPa and then held between one twentieth of the span
            // and the whole span. For example, with range 0..100, a step of 2 is raised to 5 and a
            // step of 150 is cut to 100.
            option.StepValue = Math.Round(UnitConvertFromKPa(cfg.StepValue_kPa, pUnit), option.Decimals);
            // When the clamped lower end exceeds the upper end, the span is negative and both step
            // bounds are negative too.
            double rangeSpan = option.RangeUpper - option.RangeLower;
            double minStepValue = rangeSpan / 20;
            if (option.StepValue.IsLess(minStepValue))
            {
                option.StepValue = Math.Round(minStepValue, option.Decimals);
            }
            if (option.StepValue.IsGreater(rangeSpan))
            {
                option.StepValue = Math.Round(rangeSpan, option.Decimals);
            }

            r.AutoStepOption = option;

            r.AutoStepPoints.Points = new List<NngAutoStepPoint>();

            // Points are built from the clamped range, already in the controller unit; a pressure
            // step value is converted into that unit and the unit id is the controller unit, so
            // for Custom mode the saved points are converted into the unit the range was rounded in.
            r.AutoStepPoints = GetNngAutoStepPointCollections(autoStepOption.StepMode, pUnit.Id, option.RangeLower, option.RangeUpper,
                autoStepOption.StepMode == StepMode.StepValue ? UnitConvert(autoStepOption.StepValue, autoStepOption.RangeUnit, pUnit) : autoStepOption.StepValue);

            return r;
        }


        /// <summary>
        /// Applies client settings in three steps: switch the controller's range mode and selected
        /// range, store the settings in kPa in the user config, then push an option built from that
        /// config into the manager. A failure in the first step returns false before the config is
        /// touched.
        /// </summary>
        private static NngBooleanModel SetAutoStepOption(NngCommMsg msg)
        {
            bool r = false;
            NngAutoStepOption para = msg.GetNngModel<NngAutoStepOption>();


            // The range mode is changed before the range id, so that the id is checked against the
            // item list of the new mode.
            if (para.RangeSelectionMode != ServiceManager.Controller.ControlOption.RangeSelectionMode)
            {
                if (!SetRangeSelectionMode(para.RangeSelectionMode, true))
                    return new NngBooleanModel(false);
            }
            if (para.SelectedRangeLogicalId != ServiceManager.Controller.SelectedControllingFuncItem.LogicalId)
            {
                if (!SetRangeSelectedIndex(para.SelectedRangeLogicalId))
                    return new NngBooleanModel(false);

            }

            // The item is looked up by the requested id even when no change was needed above; an
            // id that is not among the controllable items returns false without saving anything.
            PressureFunctionalItem curFuntionItem = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == para.SelectedRangeLogicalId);

            if (curFuntionItem == null)
            {
                return new NngBooleanModel(false);
            }

            PressureType pType = ServiceManager.Controller.ControlOption.PressureType;
            int decimals = ServiceManager.Controller.Decimals;

            AutoStepConfig cfg = UserConfigManager.GetAutoStepConfig();


            cfg.StepMode = para.StepMode;
            cfg.TravelMode = para.TravelMode;
            cfg.Cycles = para.Cycles;
            cfg.DwellTimeSeconds = para.DwellTimeSeconds;
            cfg.CyclesIntervalTimeSeconds = para.CyclesIntervalTimeSeconds;


            // Incoming pressures are in the unit named by PUnitId, which may differ from the
            // controller unit.
            PressureUnit pUnitInUse = (PressureUnit)Units.GetUnitById(para.PUnitId);

            //保存量程范围（统一以kPa为存储单位）
            double rangeLower = Math.Round(UnitConvertToKPa(para.RangeLower, pUnitInUse), decimals);
            double rangeUpper = Math.Round(UnitConvertToKPa(para.RangeUpper, pUnitInUse), decimals);

            // In gauge mode the stored range is shifted down by 100 kPa, and readers of the config
            // add the 100 back. For example, 250 kPa becomes 150 when stored.
            if (pType == PressureType.Gauge)
            {
                rangeLower -= 100d;
                rangeUpper -= 100d;
            }
            cfg.RangeLower_kPa = rangeLower;
            cfg.RangeUpper_kPa = rangeUpper;

            cfg.PointCount = para.PointCount;
            cfg.PercentValue = para.PercentValue;


            // The step value is converted and rounded like the range but gets no gauge shift,
            // because it is a difference and not a level.
            cfg.StepValue_kPa = Math.Round(UnitConvertToKPa(para.StepValue, pUnitInUse), decimals);

            cfg.RunningStatusWhenFinished = para.RunningStatusWhenFinished;


            //设置AutoStepOption
            AutoStepOption option = ConfigHelper.AutoStepConfigHelper.ConvertAutoStepOption(cfg, ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(curFuntionItem));

            // The manager gets the new option before the config is saved, so a later Start or
            // settings read uses the same values that were applied here.
            AutoStepManager.Instance.SetOption(option);

            //保存配置
            UserConfigManager.SetAutoStepConfig(cfg);

            r = true;
            return new NngBooleanModel(r);
        }



        /// <summary>
        /// Starting needs a liquid control board or an online gas main module. Otherwise it returns
        /// the not-connected code and leaves the manager unchanged.
        /// </summary>
        private static NngResultModel AutoStepStart(NngCommMsg msg)
        {
            if (!(ServiceManager.Controller.Board.IsLiquidControl || IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline))
            {
                return new NngResultModel(false, APIResultCode.ERROR_CONTROL_M501_NOT_CONNECTED);
            }

            AutoStepConfig cfg = UserConfigManager.GetAutoStepConfig();

            //检查并设置压力类型
            PressureType pType = ServiceManager.Controller.ControlOption.PressureType;

            //设置AutoStepOption
            AutoStepOption option = ConfigHelper.AutoStepConfigHelper.ConvertAutoStepOption(cfg, ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem());
            if (pType == PressureType.Gauge)
            {
                cfg.RangeLower_kPa -= 100d;
                cfg.RangeUpper_kPa -= 100d;
            }

            AutoStepManager.Instance.SetOption(option);

            // A config that yields no step points returns the no-step-point code and the run is
            // not started, although the new option has already been applied.
            if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
            {
                return new NngResultModel(false, APIResultCode.AUTOSTEP_NOSTEPPOINT);
            }

            AutoStepManager.Instance.Start();

            return new NngResultModel(true);

        }

        /// <summary>
        /// Moves forward one point only while running or paused, and returns false in any other
        /// state or when there are no points.
        /// </summary>
        private static NngBooleanModel AutoStepNext(NngCommMsg msg)
        {
            if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Running
                && AutoStepManager.Instance.RunningState != AutoStepRunningState.Paused)
            {
                return new NngBooleanModel(false);
            }
            if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
            {
                return new NngBooleanModel(false);
            }


            int cycles = AutoStepManager.Instance.RunningInfo.Cycles;
            int cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
            int stepPointIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
            int stepPointCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;
            // On the last point of the last cycle it returns true without moving. For example,
            // with 3 cycles and 5 points, cycle index 2 with point index 4 stays put. When Cycles
            // is 0 this check is skipped, and the move is always passed on.
            if (cycles != 0 && cycleIndex >= (cycles - 1) && stepPointIndex >= (stepPointCount - 1))
            {
                return new NngBooleanModel(true);
            }
            AutoStepManager.Instance.MoveToTheNextPoint();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Moves back one point under the same state and point-count rules as AutoStepNext.
        /// </summary>
        private static NngBooleanModel AutoStepPrevious(NngCommMsg msg)
        {
            if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Running
                && AutoStepManager.Instance.RunningState != AutoStepRunningState.Paused)
            {
                return new NngBooleanModel(false);
            }
            if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
            {
                return new NngBooleanModel(false);
            }

            int cycles = AutoStepManager.Instance.RunningInfo.Cycles;
            int cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
            int stepPointIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
            int stepPointCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;

            // At the first point of the first cycle it returns true without moving; in any other
            // position the manager handles a move that crosses a cycle boundary.
            if (stepPointIndex == 0 && cycleIndex <= 0)
            {
                return new NngBooleanModel(true);
            }

            AutoStepManager.Instance.MoveToThePrevPoint();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Pause, Continue and Stop pass the call straight to the manager and report true whatever
        /// the current running state.
        /// </summary>
        private static NngBooleanModel AutoStepPause(NngCommMsg msg)
        {
            AutoStepManager.Instance.Pause();
            return new NngBooleanModel(true);

        }

        private static NngResultModel AutoStepContinue(NngCommMsg msg)
        {
            AutoStepManager.Instance.Continue();
            return new NngResultModel(true);
        }

        private static NngBooleanModel AutoStepStop(NngCommMsg msg)
        {
            AutoStepManager.Instance.Stop();
            return new NngBooleanModel(true);

        }
        /// <summary>
        /// Previews step points for settings the client has not saved yet. The requested range is
        /// in the unit given by PUnitId, and the control range is converted into that unit before
        /// comparing.
        /// </summary>
        private static NngCalculateAutoStepPointsResult GetCalculateAutoStepPoints(NngCommMsg msg)
        {
            NngCalculateAutoStepPointsResult r = new NngCalculateAutoStepPointsResult();

            NngCalculateAutoStepPointsParameter para = msg.GetNngModel<NngCalculateAutoStepPointsParameter>();

            PressureFunctionalItem curFuntionItem = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == para.SelectedRangeLogicalId);

            if (curFuntionItem == null)
            {
                r.IsSuccess = false;
                return r;
            }

            PressureUnit unit = ServiceManager.Controller.PressureUnit;
            PressureType pType = ServiceManager.Controller.PressureType;
            PressureUnit pUnitInUse = (PressureUnit)Units.GetUnitById(para.PUnitId);
            // The functional item's setpoint range depends on whether the requested mode uses test
            // points, so the preview can differ from the live selection.
            var range = ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(curFuntionItem, para.RangeSelectionMode == RangeSelectionMode.UseTestPoint);

            double rangeLower = para.RangeLower;
            double rangeUpper = para.RangeUpper;
            double rangeLrv = UnitConvert(range.Lrv, range.PUnit, pUnitInUse);
            double rangeUrv = UnitConvert(range.Urv, range.PUnit, pUnitInUse);
            // A request lying wholly outside the control range is replaced by the whole control
            // range; otherwise each end is clamped. For example, with control range 0..200, a
            // request of 300..400 gives 0..200 and a request of -50..150 gives 0..150.
            if (rangeLower > rangeUrv || rangeUpper < rangeLrv)
            {
                rangeLower = rangeLrv;
                rangeUpper = rangeUrv;
            }
            else
            {
                if (rangeLower < rangeLrv)
                {
                    rangeLower = rangeLrv;
                }
                if (rangeUpper > rangeUrv)
                {
                    rangeUpper = rangeUrv;
                }
            }
            r.RangeUpper = rangeUpper;
            r.RangeLower = rangeLower;
            r.ControlRangeLower = rangeLrv;
            r.ControlRangeUpper = rangeUrv;

            r.StepPoints = GetNngAutoStepPointCollections(para.StepMode, para.PUnitId, r.RangeLower, r.RangeUpper, para.StepValue);

            r.IsSuccess = true;
            return r;
        }

        /// <summary>
        /// Produces the point list for a step mode. Generated points come from
        /// AutoStepOption.GetStepPoints, and custom points come from the saved kPa list. Points
        /// outside the range are kept but marked disabled rather than dropped.
        /// </summary>
        private static NngAutoStepPointCollections GetNngAutoStepPointCollections(StepMode stepMode, int pUnitId, double rangeLower, double rangeUpper, double stepValue)
        {
            NngAutoStepPointCollections r = new NngAutoStepPointCollections();
            int decimals = ServiceManager.Controller.Decimals;
            // Min and max make the enable test work even when the lower value is larger than the
            // upper one.
            double minValue = Math.Min(rangeLower, rangeUpper);
            double maxValue = Math.Max(rangeLower, rangeUpper);

            switch (stepMode)
            {
                case StepMode.PointCount:
                case StepMode.Percent:
                case StepMode.StepValue:
                    List<double> points = AutoStepOption.GetStepPoints(stepMode, rangeLower, rangeUpper, stepValue);
                    foreach (double item in points)
                    {
                        // The enable test uses the unrounded value for generated points, but the
                        // rounded value for custom points.
                        NngAutoStepPoint point = new NngAutoStepPoint() { PointValue = Math.Round(item, decimals) };
                        point.IsEnable = item >= minValue && item <= maxValue;
                        r.Points.Add(point);
                    }
                    break;
                case StepMode.Custom:
                    AutoStepConfig cfg = UserConfigManager.GetAutoStepConfig();
                    PressureUnit pUnit = Units.GetUnitById(pUnitId) as PressureUnit;
                    PressureType pType = ServiceManager.Controller.ControlOption.PressureType;
                    // An unknown unit id yields an empty point list in custom mode.
                    if (pUnit != null)
                    {
                        //自定义点以kPa值保存
                        foreach (double item in cfg.CustomPoints_kPa)
                        {
                            NngAutoStepPoint point = new NngAutoStepPoint();
                            double pointValue = item;
                            // Adds back the 100 kPa removed when gauge points are saved. A stored
                            // 150 becomes 250 kPa before it is converted to the requested unit.
                            if (pType == PressureType.Gauge) pointValue += 100d;
                            point.PointValue = Math.Round(UnitConvertFromKPa(pointValue, pUnit), decimals);
                            point.IsEnable = point.PointValue >= minValue && point.PointValue <= maxValue;
                            r.Points.Add(point);
                        }
                    }
                    break;
            }

            return r;
        }

        /// <summary>
        /// Replaces the whole saved custom point list, so points not sent in this request are
        /// dropped. Each value goes to kPa from the request's unit, minus 100 in gauge mode.
        /// </summary>
        private static NngBooleanModel SetCustomAutoStepPoints(NngCommMsg msg)
        {
            NngSaveCustomAutoStepPoints para = msg.GetNngModel<NngSaveCustomAutoStepPoints>();
            AutoStepConfig cfg = UserConfigManager.GetAutoStepConfig();

            PressureUnit pUnit = (PressureUnit)Units.GetUnitById(para.UnitId);
            // The gauge shift follows the pressure type sent in the request, while reading uses
            // the controller's type, so the two must match for the round trip to return the same
            // values.
            PressureType pType = para.PType;

            //全部保存为kPa值
            cfg.CustomPoints_kPa = new List<double>();
            foreach (var item in para.AutoStepPoints)
            {
                double pointValue = UnitConvert(item, pUnit, PressureUnit.kPa);
                if (pType == PressureType.Gauge) pointValue -= 100d;
                cfg.CustomPoints_kPa.Add(pointValue);
            }
            UserConfigManager.SetAutoStepConfig(cfg);
            return new NngBooleanModel(true);
        }
        #endregion

        /// <summary>
        /// Registers the single request that lists pressure module ranges for error calculation.
        /// </summary>
        static void InitHandler_APP_ErrorCalculation()
        {
            RepService.RegisterMessageHandler(MethodName.GetErrorCalculationPMCollections, GetErrorCalculationPMRange);
        }
        /// <summary>
        /// 為壓力模塊（主模、智能壓頭）設置“誤差設定”中檢定點的量程上下限 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngErrorCalculationPMCollections GetErrorCalculationPMRange(NngCommMsg msg)
        {
            // Collects one entry for each online module on the active board, in the order main,
            // low (gas only), external, atmospheric reference; offline modules are left out. Only
            // the first external module is reported.
            NngErrorCalculationPMCollections r = new NngErrorCalculationPMCollections();

            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                //主模
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH, BoardPMType.IH));
                }

                //外模
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IsExternalModuleOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0], BoardPMType.EXT));
                }

                //大氣壓
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule.IsOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule, BoardPMType.ATM));
                }
            }
            else
            {
                //主模
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH, BoardPMType.IH));
                }
                //副模
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML, BoardPMType.IL));
                }

                //外模
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IsExternalModuleOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.ExternalModules[0], BoardPMType.EXT));
                }

                //大氣壓
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule.IsOnline)
                {
                    r.PMs.Add(GetNngErrorCalculationPMByTelveriaPM(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule, BoardPMType.ATM));
                }

            }


            return r;
        }
        /// <summary>
        /// Copies each functional item's range, unit, decimals and accuracy into a transfer model
        /// for the given module slot.
        /// </summary>
        private static NngErrorCalculationPM GetNngErrorCalculationPMByTelveriaPM(TelveriaPressureModule pm, BoardPMType boardPMType)
        {
            NngErrorCalculationPM r = new NngErrorCalculationPM();

            r.BoardPMType = boardPMType;
            r.PType = pm.Channel.PType;

            foreach (PressureFunctionalItem item in pm.Channel.PressureFunctionalItems)
            {

                NngErrorCalculationPMRange range = new NngErrorCalculationPMRange();


                range.LRV = item.LRV;
                range.URV = item.URV;
                range.UnitId = item.PUnit.Id;
                range.Span = item.Range.Span;
                range.RangeText = item.RangeText;
                range.Decimals = item.Decimals;
                // Only a single-value accuracy has a numeric value; any other accuracy type is
                // sent as NaN, with its text still filled in below.
                if (item.Range.Accuracy is Obdalio.Business.TSingleAccuracy)
                {

                    range.AccuracyValue = (item.Range.Accuracy as Obdalio.Business.TSingleAccuracy).Value;
                }
                else
                {
                    range.AccuracyValue = double.NaN;
                }

                range.AccuracyText = item.Range.Accuracy.ToString();

                r.Ranges.Add(range);
            }

            return r;
        }

        /// <summary>
        /// Registers the pressure switch test parameter handler.
        /// </summary>
        static void InitHandler_APP_PressureSwitchTest()
        {
            RepService.RegisterMessageHandler(MethodName.APP_PressureSwitchTest_SetParameters, SetPressureSwichTestParameters);
            
        }
    }
}
