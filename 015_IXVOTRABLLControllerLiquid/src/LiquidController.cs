/*
 * Adapts the base controller to the liquid control board singleton. Initialize wires the board's
 * events and sets up accumulator data, front-door handling, the board daemon, diagnosis and the
 * drive-off check; it must succeed before the other handlers do useful work. Module add and remove
 * events keep _ControlableFuncItems in step with the modules on the board and give each item a
 * logical id. Changing the controlled item or the control option recomputes the stability band and
 * copies it into each enabled pressure filter. Live-data updates feed the statistics, and power-on
 * diagnosis runs either an accumulator check or a piston reset, briefly switching which module's
 * range the board controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using Obdalio.Business;
using Obdalio.Core;
using Obdalio.Protocols;
using Obdalio.Comm;
using Obdalio.Business.PressureModule;
using System.Linq;
using Obdalio.Business.Pressure;
using IXVOTRA.BLL.Diagnosis;
using Obdalio.Business.Config;
using Obdalio.Log;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using Obdalio.Business.ProcessFunctions;
using IXVOTRA.Common.Enum;
using Obdalio.DotNetEx;
using IXVOTRA.Platform;

namespace IXVOTRA.BLL.Controller.Liquid
{
    public class LiquidController : BaseController
    {
        #region property
        /// <summary>
        /// Both this and Board return the same singleton, so every base-class operation that goes
        /// through Board reaches this board.
        /// </summary>
        public LiquidControlBoard LiquidBoard
        {
            get { return LiquidControlBoard.Instance; }
        }
        public override ControlBoard Board
        {
            get
            {
                return this.LiquidBoard;
            }
        }

        #endregion

        #region constructor
        public LiquidController(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
            : base(firmwareVersion, hardwareVersion)
        {
        }
        #endregion

        #region public methods
        public override bool Initialize(Action<PressureModule, ControlBoard> pressureModuleConfigLoadingHandle)
        {
            // The handler is stored before Board.Initialize, so it is already in place when the
            // board loads module configuration.
            Board.PressureModuleConfigLoadingHandle = pressureModuleConfigLoadingHandle;
            // Each event is detached and then attached, so calling Initialize again leaves one
            // subscription rather than two; OnLivedataUpdating is an assignment and replaces any
            // earlier handler.
            Board.OnControlableModulesChanged -= Board_OnControlableModulesChanged;
            Board.OnControlableModulesChanged += Board_OnControlableModulesChanged;
            Board.OnControllingFunctionItemChanged -= Board_OnControllingFunctionItemChanged;
            Board.OnControllingFunctionItemChanged += Board_OnControllingFunctionItemChanged;
            Board.OnLivedataUpdating = Board_OnLiveDataUpdating;

            // On failure none of the later setup runs: no accumulator data, front-door hook,
            // daemon, diagnosis or drive-off subscription.
            if (Board.Initialize() == false)
            {
                LogHelper.Error("Liquid Board intialized failed!!!");
                return false;
            }


            //更新蓄能器信息
            DataCenter.Data.SystemStatus.Accumulator data = DataCenter.DataManager.ReadAccumulatorData();
            // Seeds the board with the last stored accumulator pressure and its timestamp.
            LiquidBoard.UpdateAccumulatorInfo(data.Pressure_kPa, data.UpdateDateTime);
            FrontDoorManager.Instance.OnFrontDoorOpeningTaskMethod = OnFrontDoorOpening;
            // Captured once here from the ATM reference module's currently selected item; later
            // selection changes on that module are not picked up.
            this.ATMRefFuncItem = LiquidBoard.ATMRefModule.Channel.SelectedPressureFunctionalItem;
            LiquidBoard.StartDaemon();
            LiquidDiagnosis.Initialize(this);

            InterfaceManager.IsDrvOffEvent -= InterfaceManager_IsDrvOffEvent;
            InterfaceManager.IsDrvOffEvent += InterfaceManager_IsDrvOffEvent;

            return true;
        }

        /// <summary>
        /// Returns true only if all of these hold: the target is below 1000; the controller is
        /// Unchanged, or Up while the board is not up; IPMH and EPMA are online; and both pressures
        /// are below 1000. In addition, one of two conditions must hold. Either the external
        /// pressure exceeds the internal one by more than 50 and the statistical check on external
        /// module 0 with 3000 and -5 passes, or CheckPMAGreaterPMB finds the external module at
        /// least 100 above IPMH in each of the last 3 seconds. Example: internal 200 and external
        /// 260 differ by 60, which passes the first comparison.
        /// </summary>
        private bool InterfaceManager_IsDrvOffEvent()
        {
            //根据实时数据判断是否满足。满足就调节到0kPa,停止调节

            var liveData = LiquidControlBoard.Instance.InternalLiveData;
            if (liveData.Target < 1000f && (liveData.CtrlStatus == ControllerRunningStatus.Unchanged
                                            || (!Board.IsUp && liveData.CtrlStatus == ControllerRunningStatus.Up))
                                            && liveData.IPMHOnline && liveData.EPMAOnline
                                            && ((liveData.IPMH_kPa_InnerPType < 1000f && liveData.ExtAPressure < 1000f && liveData.ExtAPressure - liveData.IPMH_kPa_InnerPType > 50
                                                && PMValueStatisticalDataMgr.CheckChangeValueBySecondsGreaterParameter(LiquidControlBoard.Instance.ExternalModules[0], 3000, -5)) //P4逐渐增大 P1负压很快且很大。
                                            || (liveData.IPMH_kPa_InnerPType < 1000f && liveData.ExtAPressure < 1000f && CheckPMAGreaterPMB(LiquidControlBoard.Instance.ExternalModules[0], LiquidControlBoard.Instance.IPMH, 3, 100))))
            {

                LogHelper.Info($"DrvOffEvent  IPH:{liveData.IPMH_kPa_InnerPType} EPM:{liveData.ExtAPressure} Target:{liveData.Target} IsUP:{Board.IsUp}");
                return true;
            }
            return false;
        }


        /// <summary>
        /// 最近seconds秒内每秒A的最新值都比B的最新值大greaterValue以上
        /// </summary>
        private bool CheckPMAGreaterPMB(TelveriaPressureModule PMA, TelveriaPressureModule PMB, int seconds, double greaterValue)
        {
            var sampleA = PMValueStatisticalDataMgr.GetSample(PMA);
            if (sampleA?.Count < seconds)
            {
                return false;
            }
            var sampleB = PMValueStatisticalDataMgr.GetSample(PMB);
            if (sampleB?.Count < seconds)
            {
                return false;
            }
            var tick = Environment.TickCount64;
            StringBuilder sb = new StringBuilder();
            // Walks back from now in one-second windows. For seconds = 3 the windows are
            // (now-1000, now), (now-2000, now-1000) and (now-3000, now-2000). The bounds are
            // exclusive, so a sample exactly on a boundary falls in no window.
            for (int i = 0; i < seconds * 1000; i += 1000)
            {
                var v1 = sampleA.Where(o => o.Tick < (tick - i) && o.Tick > tick - i - 1000).ToList();
                // An empty window in either module fails the whole check at once.
                if (v1?.Count < 1)
                {
                    return false;
                }
                var v2 = sampleB.Where(o => o.Tick < (tick - i) && o.Tick > tick - i - 1000).ToList();
                if (v2?.Count < 1)
                {
                    return false;
                }
                // Compares the last matching sample of each list. Example with greaterValue 100: A
                // 350 and B 240 differ by 110 and pass; 339 and 240 differ by 99 and fail.
                if (v1[v1.Count - 1].SampleValue - v2[v2.Count - 1].SampleValue < greaterValue)
                {
                    return false;
                }
                sb.Append($" PMA:  tick {v1[v1.Count - 1].Tick} value {v1[v1.Count - 1].SampleValue}");
                sb.Append($" PMB:  tick {v2[v2.Count - 1].Tick} value {v2[v2.Count - 1].SampleValue}");
            }
            LogHelper.Info("CheckPMAGreaterPMB : "+sb.ToString());
            return true;
        }

        /// <summary>
        /// 调节目标功能项更改
        /// </summary>
        private void Board_OnControllingFunctionItemChanged(ControlBoard sender, Obdalio.Business.Pressure.PressureFunctionalItem theNewFuncItem)
        {
            SetControlFunctionItemStabilty();
        }
        /// <summary>
        /// Converts the selected item's range span to kPa and asks the stability option for a
        /// single-side band from it. That band and the stability time go to the board, and the same
        /// band becomes the filter max delta on IPMH and on external module 0, each only if online.
        /// It reads ControlOption, so callers must store a new option before calling it.
        /// </summary>
        private void SetControlFunctionItemStabilty()
        {
            double span_kPa = Board.UnitConvertToKPa(SelectedControllingFuncItem.Range.Span, SelectedControllingFuncItem.PUnit);
            double step_kPaInSingle = ControlOption.StabilityOption.GetStabilityValuekPaInSingleSide(span_kPa);
            Board.SetControlStabilityConfig(step_kPaInSingle, ControlOption.StabilityOption.StabilityTimeSeconds);
            if (LiquidBoard.IPMH.IsOnline)
            {
                SetPMFilterMaxDelta(LiquidBoard.IPMH, step_kPaInSingle);
            }
            if (LiquidBoard.IsExternalModuleOnline)
            {
                SetPMFilterMaxDelta(LiquidBoard.ExternalModules[0], step_kPaInSingle);
            }
        }
        /// <summary>
        /// Only filters that are enabled are changed. Each one is read, has MaxDelta set in kPa,
        /// and is written back, so its other filter settings keep their values.
        /// </summary>
        private void SetPMFilterMaxDelta(TelveriaPressureModule pm, double singleSide_kPa)
        {
            foreach (var func in pm.Channel.FunctionalItems)
            {
                FilterConfig filterConfig = func.FuncMgr.configHelper.GetFilterConfig();
                if (filterConfig.Enable)
                {
                    filterConfig.MaxDelta = singleSide_kPa;
                    filterConfig.MaxDeltaUnit = PressureUnit.kPa.Unit();
                    func.FuncMgr.configHelper.SetFilterConfig(filterConfig);
                }
            }
        }

        /// <summary>
        /// On add, IPMH items get logical ids 21, 22, … and external module 0 items get 41, 42, …,
        /// in channel order; a module with 3 items gets 21, 22, 23. Added modules that are neither
        /// of these get no ids and are not added to the list. Auto range follows the range
        /// selection mode in both cases.
        /// </summary>
        private void Board_OnControlableModulesChanged(ControlBoard sender, TelveriaPressureModule pm, bool isAdd)
        {
            if (isAdd)
            {
                if (LiquidBoard.IPMH == pm)
                {
                    int funcStart = 1;
                    foreach (PressureFunctionalItem func in pm.Channel.PressureFunctionalItems)
                    {
                        func.LogicalId = 20 + funcStart;//1组压力功能块
                        funcStart++;
                        _ControlableFuncItems.Add(func);
                    }
                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.自动);
                }
                if (LiquidBoard.IsExternalModuleOnline && LiquidBoard.ExternalModules[0] == pm)
                {
                    int funcStart = 1;
                    foreach (PressureFunctionalItem func in pm.Channel.PressureFunctionalItems)
                    {
                        func.LogicalId = 40 + funcStart;//压力功能块起始Id=40;这个是软件根据协议分配的;
                        funcStart++;
                        _ControlableFuncItems.Add(func);
                    }
                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.自动);
                }
            }
            else
            {
                // A snapshot is taken with ToList, so the removal loop does not walk the channel's
                // own collection.
                var delFuncs = pm.Channel.PressureFunctionalItems.ToList();
                foreach (PressureFunctionalItem func in delFuncs)
                {
                    _ControlableFuncItems.Remove(func);
                }

                //被卸载的模块正好是当前调节功能块所在的模块，并且内置模块在线，默认切换到内置P1.
                if (!pm.IsInnerModule && SelectedControllingFuncItem.Channel.Module.Id == pm.Id && LiquidBoard.IPMH.IsOnline)
                {
                    SetSelectedPressureFunctionItem(LiquidBoard.IPMH.Channel.PressureFunctionalItems[0]);
                }
            }
        }

        /// <summary>
        /// Delegates to the board; the subscriptions made in Initialize are not detached here.
        /// </summary>
        public override bool UnInitialize()
        {
            return Board.UnInitialize();
        }

        /// <summary>
        /// The statistics receive the selected item's reference PV in kPa only when that PV is a
        /// TPressureVar. The item's Tare, if it has one, is passed in on every update.
        /// </summary>
        private void Board_OnLiveDataUpdating(ControlBoard board)
        {
            var func = SelectedControllingFuncItem;
            if (func.VarMgr.Ref.PV is Obdalio.Business.Pressure.TPressureVar)
            {
                var pv = func.VarMgr.Ref.PV as Obdalio.Business.Pressure.TPressureVar;

                this.Statistics.Execute(pv.Value_kPa, null);
            }
            var tare = func.FuncMgr.GetProcessFunction<Tare>();
            if (tare != null)
            {
                this.Statistics.SetTare(tare);
            }
        }

        /// <summary>
        /// 设置控制器控制选项
        /// </summary>
        /// <param name="option">控制选项对象</param>
        /// <param name="forcedSendBoard">强制下发到电控板</param>
        /// <returns></returns>
        public override bool SetControlOption(ControlOption option, bool forcedSendBoard = false)
        {
            bool needSendBoard = false;
            if (option.PressureType != ControlOption.PressureType || option.ControlSlewRateOption != ControlOption.ControlSlewRateOption ||
                !option.AutoVentPressurekPa.IsEqual(ControlOption.AutoVentPressurekPa) ||
                option.VolumeType != ControlOption.VolumeType ||
                !option.VolumeML_Fixed.IsEqual(ControlOption.VolumeML_Fixed) || forcedSendBoard || option.PressureMedium != ControlOption.PressureMedium)
            {
                needSendBoard = true;
            }
            bool ret = true;
            if (needSendBoard == true)
            {
                if (LiquidBoard.SetControlSettingParameters(new LiquidControlSettingParameters(option)) == false)
                {
                    ret = false;
                }
            }
            // These comparisons read the old ControlOption, so they must run before the assignment
            // below.
            if (ret && option.FixedATMPV_kPa_Abs != ControlOption.FixedATMPV_kPa_Abs)
            {
                Board.ControlCommands.SetFixedATMPV_kPa_Abs(option.FixedATMPV_kPa_Abs);
            }
            if (ret)
            {
                bool needChgSetPoint = false;
                double setpoint = TargetPressure;
                //targetPressure  ====>   silimarPressure
                if (option.PressureType != ControlOption.PressureType)
                {
                    needChgSetPoint = true;
                    var atm_kPa = Board.GetAtmosphere_kPa_Abs();
                    if (option.PressureType == PressureType.Absolute)
                    {
                        setpoint = TargetPressure + Board.UnitConvertFromKPa(atm_kPa, this.PressureUnit);
                    }
                    else
                    {
                        setpoint = TargetPressure - Board.UnitConvertFromKPa(atm_kPa, this.PressureUnit);
                        if (setpoint < 0)
                        {
                            setpoint = 0;
                        }
                    }
                }
                // Stored before SetControlFunctionItemStabilty, which reads the stability settings
                // from ControlOption.
                ControlOption = option;
                SetControlFunctionItemStabilty();
                Board.SetAutoZeroEnable(ControlOption.IsAutoZero);
                if (needChgSetPoint)
                {
                    // Re-applies the converted setpoint and keeps the current running direction,
                    // passing whether the status is Up.
                    SetControl(option.PressureType, setpoint, PressureUnit, Status == ControllerRunningStatus.Up);
                    Board.SwitchAction.Reset();//参数set与set addition不重复发
                    OnPressureTypeChanged(option.PressureType);
                }

                Board.RangeSelectionMode = ControlOption.RangeSelectionMode;
                Board.VentConvertMeasure_Enable = ControlOption.VentConvertMeasure_Enable;
                Board.VentConvertMeasure_DwellSeconds = ControlOption.VentConvertMeasure_DwellSeconds;
            }

            return ret;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Switches to measure, then waits up to 1 second for any close event. If the door closes
        /// within that second, nothing more happens. Otherwise it reports progress 5, exhausts,
        /// reports 10, and vents only if the manager's vent wait returns true.
        /// </summary>
        private void OnFrontDoorOpening(FrontDoorManager.FrontDoorRunningContext frontDoorContext)
        {
            SetMeasure(true);
            int whatHappened = WaitHandle.WaitAny(frontDoorContext.ClosedEvents, 1000);
            if (WaitHandle.WaitTimeout == whatHappened)
            {
                frontDoorContext.SetProgress(5);
                SetExhaust();
                frontDoorContext.SetProgress(10);
                if (frontDoorContext.Manager.WaitVentToFinished(30000, 30, frontDoorContext.ClosedEvents, 100))
                {
                    SetVent();
                }
            }
        }

        #endregion

        #region 电控板开机自检

        /// <summary>
        /// Does nothing but report 100 when IPMH is offline. The accumulator check reports progress
        /// from min up to 60 and the piston reset from 60 to 90; the two run in exclusive cases
        /// depending on whether DRV1 was switched.
        /// </summary>
        public override void StartPowerOnDiagnosis(Func<int, int> setProgress, int min, int max, int timeoutMilliseconds)
        {
            if (LiquidBoard.IPMH.IsOnline)
            {

                float initIPM = LiquidBoard.Livedata.IPMH_kPa_InnerPType;
                float initPaExt = LiquidBoard.Livedata.ExtAPressure;
                bool isDrvOn = false;
                bool setRangeHigher = false;
                // When the board is controlling on module index 2 with an external module online,
                // control is moved to the internal module's range for the test and moved back in
                // the third step.
                if (LiquidBoard.IsExternalModuleOnline && LiquidBoard.Livedata.CurrentCtrlModuleIndex == 2)
                {
                    setRangeHigher = true;
                    //currently, only support root module
                    LiquidControlBoard.Commands.SetControlModuleRange(false, (byte)(LiquidBoard.IPMH.PMCommParams.Address - 129));
                }
                // In this DRV1 mode the output is put into a manual On mode and its status is then
                // set to false. This marks the run as drive-on, which skips the accumulator test
                // and runs the piston reset instead.
                if (ExtendInterfaceService.Instance?.DRV1?.RunningMode?.Mode == ExtendInterfaceRunningMode.硬件诊断本机排气)
                {
                    ManualRunningMode drvmode = new ManualRunningMode(Obdalio.Core.Switch.SwitchStatus.On);
                    ExtendInterfaceService.Instance.SetDORunningMode("DRV1", drvmode);
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(false);
                    isDrvOn = true;
                }
                //第一步,蓄能器测试
                if (!isDrvOn && LiquidBoard.IsAccumulatorCheckRequired)
                {
                    var timeoutEvent = new ManualResetEvent(false);
                    // A one-shot timer, since the period is Infinite; after timeoutMilliseconds it
                    // sets timeoutEvent, which the accumulator check receives.
                    var timeoutDetector = new System.Threading.Timer(CheckPowerOnDiagnosisTimeout, timeoutEvent, timeoutMilliseconds, Timeout.Infinite);
                    LiquidBoard.CheckingAccumulatorByHost((newProgress) =>
                    {

                        return setProgress(newProgress);
                    }, min, 60, timeoutEvent);
                    timeoutDetector.Dispose();
                    timeoutEvent.Dispose();
                }
                //第二步，活塞位置复位
                if (isDrvOn)
                {
                    var timeoutEvent = new ManualResetEvent(false);
                    // Unlike the accumulator step, no timer is armed, so this event is never set
                    // from this method.
                    LiquidBoard.PowerOnPistonPositionReset((newProgress) => { return setProgress(newProgress); }, 60, 90, initIPM, initPaExt, isDrvOn, timeoutEvent);
                    timeoutEvent.Dispose();
                }
                //第三步，恢复量程
                if (setRangeHigher && LiquidBoard.IsExternalModuleOnline)
                {
                    LiquidControlBoard.Commands.SetControlModuleRange(false, (byte)(LiquidBoard.ExternalModules[0].PMCommParams.Address - 129));
                }
                // Every online run ends by switching back to measure before progress reaches 100.
                SetMeasure(true);
            }
            setProgress(100);
        }

        /// <summary>
        /// Timer callback: it only signals the event passed as state and ignores any state of
        /// another type.
        /// </summary>
        void CheckPowerOnDiagnosisTimeout(object stateInfo)
        {
            ManualResetEvent manualResetEvent = stateInfo as ManualResetEvent;
            if (manualResetEvent != null)
            {
                manualResetEvent.Set();
            }
        }

        # endregion
    }

}
