/*
 * Builds a snapshot of the pressure controller's state and publishes it over an NNG publish socket
 * about ten times a second. A lazily created singleton owns the socket: its constructor creates
 * it, Listen binds it to three endpoints, and Initialize starts the background publishing loop
 * once. Each pass calls GetLiveData, which reads the shared ServiceManager controller, the liquid
 * or gas board singleton, user and manufacturer configuration and the diagnosis tables. It fills
 * one NngLiveData through many small builder methods. The loop then adds board-specific blocks and
 * sends the result as JSON under the LiveData topic. Several builders also write back shared
 * state: calibration stability flags, the manual step size, the ServiceManager exception cache and
 * ignore set, and electrical measurement items.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using System;
using System.Linq;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Config.Electrical;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Electrical;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Calculator;
using Obdalio.Diagnosis;
using Obdalio.Business.ProcessFunctions;
using Obdalio.DotNetEx;
using IXVOTRA.Common.Enum.Device;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.Common.Enum.Device.Controller;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.NngComm.BusinessModel.SysData;
using NngDiagnosis = IXVOTRA.NngComm.BusinessModel.SysData.NngDiagnosis;
using Obdalio.Platform.Aaeon;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// Singleton service that does both the socket setup and the snapshot building; every helper is
    /// static and reaches the socket through the static _Instance field, so the helpers work only
    /// once Entity has been read and the constructor has run.
    /// </summary>
    class ControllerPubService : ServiceBase
    {
        /// <summary>
        /// The one publish socket shared by all static helpers; it is assigned only in the private
        /// constructor, so Send depends on Entity having been created first.
        /// </summary>
        private static Obdalio.Message.NNG.Protocols.Pub _Instance;
        private static int previousPressurUnitId;
        private static int previousDigits;
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode runs the factory at most once, even if
        /// several threads read Entity at the same time, so only one socket is ever created through
        /// this path.
        /// </summary>
        private static readonly Lazy<ControllerPubService> _Entity = new Lazy<ControllerPubService>(() => new ControllerPubService());

        /// <summary>
        /// Sole way to get the instance; the first read creates the object and therefore the
        /// socket.
        /// </summary>
        internal static ControllerPubService Entity => _Entity.Value;

        /// <summary>
        /// Guards Initialize so that a repeated call does not start a second, parallel publishing
        /// loop on the same socket.
        /// </summary>
        bool Initialized = false;
        /// <summary>
        /// 私有化构造函数
        /// </summary>
        private ControllerPubService()
        {
            // Creating the socket here, inside a constructor reached only through Lazy, ties the
            // socket's lifetime to the singleton.
            _Instance = new Obdalio.Message.NNG.Protocols.Pub();
        }

        /// <summary>
        /// 监听
        /// </summary>
        protected override void Listen()
        {
            // The same publisher is bound to the in-process, IPC and TCP endpoints from
            // ConfigDefine, so subscribers in this process, on this machine and over the network
            // all receive identical messages from one PubSend call.
            _Instance.PubListen(ConfigDefine.ModulePubInprocURI);
            _Instance.PubListen(ConfigDefine.ModulePubIpcURI);
            _Instance.PubListen(ConfigDefine.ModulePubTcpURI);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // A second call returns at once, leaving the loop started by the first call as the
            // only publisher of live data.
            if (Initialized)
                return;

            // The loop is started before the flag is set; the flag only records that the start has
            // already happened.
            StartAutoSendLiveData();
            Initialized = true;


        }

        #region Private Method
        /// <summary>
        /// 发送这个主题的消息
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="model"></param>
        /// <param name="serializeType"></param>
        /// <returns></returns>
        private static int Send<T>(Topic topic, T model, SerializeType serializeType = SerializeType.Json)
        {
            // The enum member name of the topic becomes the topic string on the wire, so renaming
            // a Topic member changes what subscribers must filter on. The int result from PubSend
            // is passed back, but the loop ignores it.
            return _Instance.PubSend(topic.ToString(), model, serializeType);
        }

        /// <summary>
        /// 开启自动发布LiveData，LiveData比较可靠，秒级延迟是允许的
        /// </summary>
        private static void StartAutoSendLiveData()
        {
            // Task.Run puts the loop on a thread-pool thread; because the loop never exits, that
            // thread stays busy for the life of the process.
            Task.Run(() =>
            {
                while (true)
                {
                    // The try sits inside the loop, so an exception while building or sending one
                    // snapshot skips only that snapshot and the loop carries on.
                    try
                    {
                        // The common part is built first. Its NngLiquidCircuitInfo is left null on
                        // purpose, and the board-specific fields below fill in or overwrite it, so
                        // this order must be kept.
                        NngLiveData liveData = GetLiveData();
                        // Liquid boards get their circuit info and full board live data on every
                        // pass.
                        if (ServiceManager.Controller.Board.IsLiquidControl)    //液压控制器
                        {
                            liveData.NngLiquidCircuitInfo = GetLiquidCircuitInfo();
                            liveData.LiquidBoardLiveData = GetNngLiquidBoardLiveData();
                        }
                        else     //气动控制器
                        {
                            // Gas boards always get the valve and supply summary. The full gas
                            // board block is added only when the board's LiveDataRunningMode is
                            // not 0; otherwise GasBoardLiveData stays unset in the message.
                            liveData.NngGasCtrlInfo = GetGasControlInfo();

                            if (ServiceManager.Controller.Board.LiveDataRunningMode != 0)
                            {
                                liveData.GasBoardLiveData = GetNngGasBoardLiveData();
                            }
                        }

                        // Sent with the default JSON serialization.
                        Send(Topic.LiveData, liveData);

                        // Fixed 100 ms pause after each send, so the actual period is 100 ms plus
                        // the time GetLiveData takes.
                        System.Threading.Thread.Sleep(100);
                    }
                    catch (System.Exception ex)
                    {
                        // A failed pass is logged and followed by a longer 200 ms pause, so a
                        // fault that repeats on every pass does not fill the log at the normal
                        // rate.
                        LogHelper.Error(ex);
                        System.Threading.Thread.Sleep(200);
                    }
                }
            });
        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <returns></returns>
        private static NngLiveData GetLiveData()
        {
            // Collects everything about the active controller into one message; the steps below
            // are ordered because later fields read values set earlier in the same object
            // (ControlStatus, PMStatus, the calibration stability flags).
            NngLiveData liveData = new NngLiveData();

            #region 控制器相关

            // The controller is read into a local here, but later lines also read
            // ServiceManager.Controller directly. Both refer to the same shared controller.
            BaseController controller = ServiceManager.Controller;

            // The control options are read through Clone and used for the rest of the snapshot, so
            // every option field in one message comes from the same ControlOption object.
            ControlOption controlOption = ServiceManager.Controller.ControlOption.Clone();

            PersonalizationConfig personalConfig = UserConfigManager.GetPersonalizationConfig();

            // Whole-system status, independent of which board is fitted.
            liveData.SystemStatus = IXVOTRAEnvironment.SystemStatus;
            // The board type is derived only from IsLiquidControl, so every board that is not
            // liquid is reported as Gas.
            liveData.BoardType = controller.Board.IsLiquidControl ? ControllerBoardType.Liquid : ControllerBoardType.Gas;
            liveData.Medium = controller.Feature.Medium;
            liveData.ControlBoardCategory = controller.Board.Feature.BoardCategory;
            // Both gas-only flags use short-circuit &&, so on a liquid board
            // GasControlBoard.Instance is never read and the flags are false.
            liveData.IsPumpAssemblySupport = !controller.Board.IsLiquidControl && GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
            liveData.HasElecPressureRugulator = !controller.Board.IsLiquidControl && GasControlBoard.Instance.GasFeature.HardwareInfo.HasElecPressureRugulator;
            // A NaN limit in the feature stays NaN. Otherwise the kPa limit is converted to the
            // controller's current unit and rounded to 3 decimals; for example, a converted value
            // of 6.894757 becomes 6.895.
            liveData.SupplySourceUpperLimit = double.IsNaN(controller.Board.Feature.SupplySourceUpperLimit_kPa) ? double.NaN : Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(controller.Board.Feature.SupplySourceUpperLimit_kPa, controller.PressureUnit), 3);
            liveData.SupplySourceTestUpperLimit = double.IsNaN(controller.Board.Feature.SupplySourceTestUpperLimit_kPa) ? double.NaN : Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(controller.Board.Feature.SupplySourceTestUpperLimit_kPa, controller.PressureUnit), 3);

            // Range bounds come straight from the selected range; unlike the supply limits above,
            // these lines do no unit conversion or rounding.
            liveData.LRV = controller.SelectedRange.LRV;
            liveData.URV = controller.SelectedRange.URV;
            // The ASCII range text is the unit-free range text with the unit's communication name
            // appended directly, with no separator.
            liveData.RangeASCIIText = controller.SelectedRange.RangeTextWithoutUnit + controller.PressureUnitCommunicationName;
            liveData.RangeText = controller.SelectedRange.RangeText;
            // Returns (BoardPMType)(-1) when the controlling item's module is not one of the
            // board's known modules.
            liveData.ControllerPMType = GetBoardPMTypeByFunctionItem(controller.SelectedControllingFuncItem);
            liveData.RangeId = controller.SelectedControllingFuncItem.Id.ToString();
            liveData.RangeLogicalId = controller.SelectedControllingFuncItem.LogicalId;

            // Option-derived flags all come from the ControlOption read above rather than from the
            // live controller.
            liveData.RangeSelectionMode = controlOption.RangeSelectionMode;
            liveData.SetPointLimitsEnable = controlOption.SetpointLimits.Enabled;
            liveData.ControllerMode = controlOption.ControllerMode;
            liveData.MuteControlEnable = controlOption.MuteControlEnable;
            liveData.VolumeTypeIsFixed = controlOption.VolumeType == VesselVolumeType.Fixed;

            // Height correction, tare and filter states come from the config helper of the
            // selected controlling item's function manager. GetTareConfig is called once for the
            // flag and again for the value.
            liveData.AutoZeroEnable = controlOption.IsAutoZero;
            liveData.HeightCorrectionEnable = controller.SelectedControllingFuncItem.FuncMgr.configHelper.GetHeightCorrectionConfig().Enable;
            liveData.TareEnable = controller.SelectedControllingFuncItem.FuncMgr.configHelper.GetTareConfig().Enable;
            liveData.TareValue = controller.SelectedControllingFuncItem.FuncMgr.configHelper.GetTareConfig().TareValue;
            liveData.FilterEnable = controller.SelectedControllingFuncItem.FuncMgr.configHelper.GetFilterConfig().Enable;
            // Both slew-limit flags are the inverse of MaxRateEnable. The vent flag is also forced
            // to false on liquid boards.
            liveData.SlewRateLimitEnable = !controlOption.ControlSlewRateOption.MaxRateEnable;
            liveData.VentSlewRateLimitEnable = !controller.Board.IsLiquidControl && !controlOption.VentSlewRateOption.MaxRateEnable;

            // Target and unit fields describe the controller's current setpoint and display unit;
            // the text forms come from the controller, not from local formatting.
            liveData.TargetValue = controller.TargetPressure;
            liveData.TargetValueText = controller.TargetPressureText;
            liveData.PType = controller.PressureType;

            // Absolute atmosphere in kPa as the board reports it, sent without unit conversion.
            liveData.Atm_kPa_Abs = controller.Board.GetAtmosphere_kPa_Abs();
            liveData.UnitID = controller.PressureUnit.Id;
            liveData.UnitText = controller.PressureUnitName;
            liveData.UnitCommunicationText = controller.PressureUnitCommunicationName;
            liveData.UnitName = controller.PressureUnit.Name;
            liveData.RateUnitText = personalConfig.RUnit.Name;
            // The after-tare pressure is published only when all five conditions hold: liquid
            // board, Venting status, control stable, CPS output running in
            // ZeroReturnerRunningMode, and height correction enabled. In every other case the
            // plain controller pressure is sent.
            if (controller.Board.IsLiquidControl && controller.Status == ControllerRunningStatus.Venting && controller.IsControlStable && ExtendInterfaceService.Instance.CPSInterface.RunningMode is ZeroReturnerRunningMode && liveData.HeightCorrectionEnable)
            {
                // The value and its text are taken together from the after-tare pair, so the
                // number and the string always match.
                liveData.Value = controller.PressureAfterTare;
                liveData.ValueText = controller.PressureTextAfterTare;
            }
            else
            {
                // The default path uses the controller's normal pressure and text.
                liveData.Value = controller.Pressure;
                liveData.ValueText = controller.PressureText;
            }

            //Filter类型
            liveData.FiltedValue = controller.SelectedControllingFuncItem.FuncMgr?.GetProcessFunction<Filter>()?.TargetVar.Value ?? double.NaN;
            // The height correction function may be absent. In that case HeightCorrectionValue is
            // never assigned and keeps its default. Unlike the filter lookup above, FuncMgr here
            // is used without a null check.
            HeightCorrection heightCorrection = controller.SelectedControllingFuncItem.FuncMgr.GetProcessFunction<HeightCorrection>();
            if (heightCorrection != null)
            {
                //需求是只要投运的压力模块有高度补偿配置的，都要显示高度补偿值给客户端展示
                liveData.HeightCorrectionValue = liveData.HeightCorrectionEnable ? Math.Round(controller.Board.UnitConvert(heightCorrection.GetCorrectionValue(), heightCorrection.Unit, controller.PressureUnit), controller.Decimals) : double.NaN;
            }
            // Digits and decimals are passed through so clients format values the same way the
            // controller does.
            liveData.Digits = controller.Digits;
            liveData.Decimals = controller.Decimals;

            // Stability is meaningful only while actively controlling or venting; in any other
            // status it is reported as false, even if IsControlStable is true.
            if (controller.Status == ControllerRunningStatus.Controlling || controller.Status == ControllerRunningStatus.Venting)
                liveData.IsStabled = controller.IsControlStable;
            else
                liveData.IsStabled = false;
            // Over-range flag is passed through unchanged.
            liveData.IsOverRange = controller.IsOverRange;
            //正在进行扩容时，Controlling状态下，控制我们的尝试单元的目标值和pv会被扩容后的值改变，所以这里再把存在atomic里面的控制状态取出来给控制面板显示
            if (controller.Board.IsLiquidControl && LiquidControlBoard.Instance?.Livedata.ExpanderStep != 0)
            {
                // While a liquid board's expander step is not zero, the status saved before
                // expansion is reported instead of the live status. Only Controlling or Venting
                // are copied; any other saved status leaves ControlStatus at its default value.
                var ctrlStatus = LiquidControlBoard.Instance.CtrlStatusBeforeExpander;
                if (ctrlStatus == ControllerRunningStatus.Controlling || ctrlStatus == ControllerRunningStatus.Venting)
                {
                    liveData.ControlStatus = ctrlStatus;
                }
            }
            else
            {
                // Outside an expander run, the live controller status is used.
                liveData.ControlStatus = controller.Status;
            }
            // Progress and auto-zero count come straight from the board for client progress
            // displays.
            liveData.ControlExecutinngProgress = controller.Board.ControlExecutingProgress;
            liveData.AutoZeroExecutedCount = controller.Board.AutoZeroExecutedCount;
            // Cleared here; for liquid boards the loop assigns the real circuit info after
            // GetLiveData returns.
            liveData.NngLiquidCircuitInfo = null;
            // Reports IPM when the atmospheric reference module is internal to the board,
            // otherwise BPM.
            liveData.ATMType = ServiceManager.Controller.Board.ATMRefModule.IsInnerModule ? Common.Enum.BoardPMType.IPM : Common.Enum.BoardPMType.BPM;
            // True as soon as any entry in the live diagnosis table has log level Active,
            // regardless of its exception level or whether it is shown in either diagnosis list
            // below.
            liveData.LiveDiagnosisAlarm = LiveDiagnosis.ExceptionMgr.ExceptionDictionary.Where(o => o.Value.Loglevel == ExceptionLogLevel.Active).Count() > 0;
            // The sub-builders run in sequence and read the shared managers themselves; only the
            // two calls below take values computed earlier.
            liveData.ManualStepInfo = GetManualStepInfo();
            liveData.AuxiliaryInfo = controlOption.AuxiliaryInfo;
            // PMStatus must be set before GetRealTimeInfo, which decides from these bits which
            // module blocks to fill.
            liveData.PMStatus = GetPMStatus();
            liveData.ExtendInterfaceStatus = GetExtendInterfaceStatus();
            liveData.ExtendInterfaceDOMode = GetExtendInterfaceMode();
            // Auto-step info is built only while an auto step runs. It receives liveData because
            // it reads the ControlStatus set above, so this line must stay after the status logic.
            liveData.AutoStepInfo = ServiceManager.IsAutoStepRunning ? GetNngAutoStepInfo(liveData) : null;
            liveData.StatisticsInfo = GetStatisticsInfo();
            // The PM online bits computed two lines up are passed in, so the real-time block and
            // PMStatus agree within one message.
            liveData.RealTimeInfo = GetRealTimeInfo(liveData.PMStatus);
            // Null when no electrical device is connected; the AuxiliaryInfo adjustment below
            // depends on this.
            liveData.ElectricalInfo = GetElectricalInfo();
            //防止出现老程序不识别新的类型,这里把这句话放到上面，来检验是否有电气数据
            if (liveData.ElectricalInfo?.Electricals?.Count > 0)
            {
                // When electrical devices exist, AuxiliaryInfo is created if missing, trimmed to
                // its first 3 entries when it has 4 or more, and ElectricalInfo is put first if
                // absent. Example: [A,B,C,D,E] becomes [A,B,C] and then [ElectricalInfo,A,B,C].
                // The list therefore never grows past 4 here.
                if (liveData.AuxiliaryInfo == null)
                    liveData.AuxiliaryInfo = new List<string>();
                // RemoveRange(3, Count-3) keeps indexes 0 to 2; an existing ElectricalInfo at
                // index 3 or later is removed and then re-inserted at the front by the next step.
                if (liveData.AuxiliaryInfo.Count >= 4)
                    liveData.AuxiliaryInfo.RemoveRange(3, liveData.AuxiliaryInfo.Count - 3);
                if (!liveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ElectricalInfo.ToString()))
                    liveData.AuxiliaryInfo.Insert(0, ExtendInfoType.ElectricalInfo.ToString());
            }

            // Front door state is read field by field from the FrontDoorManager singleton on every
            // pass.
            liveData.FrontDoorInfo.IsOpen = FrontDoorManager.Instance.IsFrontDoorOpened;
            liveData.FrontDoorInfo.OpenWaitingSeconds = FrontDoorManager.Instance.OpenWaitingSeconds;
            liveData.FrontDoorInfo.ExecuteStage = FrontDoorManager.Instance.ExecuteStage;
            liveData.FrontDoorInfo.Progress = FrontDoorManager.Instance.Progress;
            // Switch category of the board, used together with the switch values in RealTimeInfo.
            liveData.PressureSwitchCategory = controller.Board.SwitchCategory;
            // Both diagnosis builders read and change ServiceManager.ExceptionDictionary and
            // IgnoreDiagnosisCode; the important-user list is built first, then the common list.
            liveData.ImportanceUsersDiagnosis = GetImportanceUsersDiagnosis(personalConfig);
            liveData.CommonUserDiagnosis = GetCommonUserDiagnosis(personalConfig);
            // Besides returning the calibration value, this call updates
            // ServiceManager.CalibrationControlIsStabled and CalibrationVentIsStabled, which the
            // next lines read, so it must run first.
            liveData.CalibrationPMValue = GetCalibrationPMValue();
            // Only Controlling and Venting set CalibrationIsStabled; for any other status the
            // field keeps its default.
            if (liveData.ControlStatus == ControllerRunningStatus.Controlling)
                liveData.CalibrationIsStabled = ServiceManager.CalibrationControlIsStabled;
            else if (liveData.ControlStatus == ControllerRunningStatus.Venting)
                liveData.CalibrationIsStabled = ServiceManager.CalibrationVentIsStabled;
            //肩平体积膨胀器
            liveData.LoadVolumeExpanderInfo = GetLoadVolumeExpanderInfo();

            // Raw exception bytes of whichever board is active. On a gas board with no Exception
            // object this is null; the null-conditional on Instance also gives null if the board
            // singleton is missing.
            liveData.ExceptionBytes = controller.Board.IsLiquidControl ? LiquidControlBoard.Instance?.Livedata.Exception._exceptionBytes : GasControlBoard.Instance?.Livedata.Exception?._exceptionBytes;
            // Hardware monitor temperatures and voltages, read fresh each pass.
            liveData.AAEONInfo = GetAAEONInfo();

            // Set-point strategy from the control options read above.
            liveData.CurrentSetPointStrategy = controlOption.SetPointStrategy;
            // External PV text is shown only when the external module is online and its PV is a
            // TPressureVar. The kPa value is converted to the controller unit, rounded and
            // formatted with exactly Decimals places, e.g. 12.34567 with 3 decimals gives
            // "12.346". Otherwise the text is "------".
            liveData.OuterPVText = controller?.Board?.IsExternalModuleOnline == true
             && controller?.Board?.ExternalModules[0]?.Channel?.SelectedFunctionalItem?.VarMgr.Ref.PV is TPressureVar outerPVShow
                ? Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(outerPVShow.Value_kPa, controller.PressureUnit), controller.Decimals).ToString($"F{controller.Decimals}")
                : "------";
            // Same formatting for the first internal module; it needs at least one internal module
            // and a pressure PV, or "------" is shown.
            liveData.InnerPVText = controller?.Board?.InternalModules?.Count > 0
                && controller?.Board?.InternalModules[0]?.Channel?.SelectedFunctionalItem?.VarMgr.Ref.PV is TPressureVar innerPVShow
                ? Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(innerPVShow.Value_kPa, controller.PressureUnit), controller.Decimals).ToString($"F{controller.Decimals}")
                : "------";
            if (controller.Board.IsLiquidControl)
            {
                var exdto = PMValueStatisticalDataMgr.GetChangeValueWithinSeconds(LiquidControlBoard.Instance.ExternalModules[0], 1);
                var ipmdto = PMValueStatisticalDataMgr.GetChangeValueWithinSeconds(LiquidControlBoard.Instance.IPMH, 1);
            }

            // NormalDisplay is true unless the block below clears it. That block runs only in
            // Normal status when expander info exists, the expander has stopped with error code 0,
            // the expander reset has not started and the external module is online. Expander info
            // is non-null only on liquid boards, so the check is liquid-only in effect.
            liveData.NormalDisplay = true;
            //扩容中，且扩容阶段扩容成功且V捕获在0 才检验该条件 
            if (liveData.ControlStatus == ControllerRunningStatus.Normal && liveData.LoadVolumeExpanderInfo != null &&
                liveData.LoadVolumeExpanderInfo.ExecuteStage == ReciprocationExecuteStage.Stop &&
                liveData.LoadVolumeExpanderInfo.ExpanderErrorCode == 0 &&
                LiquidControlBoard.Instance?.ExpanderRestIsStart == false &&
                controller?.Board.IsExternalModuleOnline == true)
            {
                //液压气动差
                float boardDiff = LiquidControlBoard.Instance.Livedata.ExtAPressure - LiquidControlBoard.Instance.Livedata.IPMH_kPa_InnerPType;
                // boardDiff above is the board's ExtAPressure minus IPMH_kPa_InnerPType, both
                // taken from the liquid live data.
                var exdto = controller.Board.ExternalModules[0];
                // Display is marked abnormal when the IPMH 1-second change is above -100, and
                // either boardDiff > 2000 or (boardDiff > 500 and the external module's 1-second
                // change is above -(10 + ExtAPressure/100000*70)). Example: ExtAPressure 50000,
                // IPMH 49000 gives diff 1000 and threshold -(10+0.5*70) = -45. An external change
                // of -30 with an IPMH change of -20 gives false; an external change of -60 keeps
                // true.
                if ((boardDiff > 2000 || (boardDiff > 500 && PMValueStatisticalDataMgr.GetChangeValueWithinSeconds(exdto, 1) > -(10 + LiquidControlBoard.Instance.Livedata.ExtAPressure / 100000 * 70)))
                && PMValueStatisticalDataMgr.GetChangeValueWithinSeconds(LiquidControlBoard.Instance.IPMH, 1) > -100)
                {
                    // Cleared only here; the else branch restores the default for clarity.
                    liveData.NormalDisplay = false;
                }
                else
                {
                    liveData.NormalDisplay = true;
                }
            }

            #endregion
            return liveData;
        }

        /// <summary>
        /// 获取AAEON模块示数信息
        /// </summary>
        /// <returns></returns>
        static NngAAEONInfo GetAAEONInfo()
        {
            // Copies each temperature and voltage from the static HWMonitor into a new message
            // object; no conversion or scaling is done here.
            NngAAEONInfo aAEONInfo = new NngAAEONInfo();
            aAEONInfo.AAEONTemperatures.CpuCelsius = HWMonitor.Temperatures.CpuCelsius;
            aAEONInfo.AAEONTemperatures.ChipsetCelsius = HWMonitor.Temperatures.ChipsetCelsius;
            aAEONInfo.AAEONTemperatures.SystemCelsius = HWMonitor.Temperatures.SystemCelsius;
            aAEONInfo.AAEONVoltages.VCORE_mV = HWMonitor.Voltages.VCORE_mV;
            aAEONInfo.AAEONVoltages.VCC5V_mV = HWMonitor.Voltages.VCC5V_mV;
            aAEONInfo.AAEONVoltages.VCC3V_mV = HWMonitor.Voltages.VCC3V_mV;
            aAEONInfo.AAEONVoltages.VBAT = HWMonitor.Voltages.VBAT;
            aAEONInfo.AAEONVoltages.V5_mV = HWMonitor.Voltages.V5_mV;
            aAEONInfo.AAEONVoltages.VSB5V_mV = HWMonitor.Voltages.VSB5V_mV;
            aAEONInfo.AAEONVoltages.V12_mV = HWMonitor.Voltages.V12_mV;
            aAEONInfo.AAEONVoltages.VDIMM_mV = HWMonitor.Voltages.VDIMM_mV;
            aAEONInfo.AAEONVoltages.VSB3V_mV = HWMonitor.Voltages.VSB3V_mV;
            return aAEONInfo;
        }
        /// <summary>
        /// 获取肩平体积膨胀器实时数据
        /// </summary>
        /// <returns></returns>
        static NngLoadVolumeExpanderInfo GetLoadVolumeExpanderInfo()
        {
            // Expander info exists only for a liquid board whose IPMH is online and whose DRV1
            // output runs in MoveOutExpander mode; in every other case null is returned, which
            // also disables the NormalDisplay check in GetLiveData.
            BaseController controller = ServiceManager.Controller;
            // Null is the result for every board or mode that does not match the condition below.
            NngLoadVolumeExpanderInfo loadVolumeExpanderInfo = null;
            // The null-conditional chain makes a missing service instance, DO or running mode
            // count as "not in expander mode" instead of throwing.
            if (controller.Board.IsLiquidControl && LiquidControlBoard.Instance.IPMH.IsOnline &&
                ExtendInterfaceService.Instance?.DOs["DRV1"]?.RunningMode?.Mode == ExtendInterfaceRunningMode.MoveOutExpander)
            {
                // Live data is read once into a local for the step, error and output fields below.
                LiquidBoardLiveData liquidBoardLiveData = LiquidControlBoard.Instance.Livedata;
                loadVolumeExpanderInfo = new NngLoadVolumeExpanderInfo();
                double externalPV = double.NaN;
                // With the external module online, its live PV is converted from the channel's own
                // unit to the controller unit. Otherwise the pressure stored before the expander
                // started is converted from kPa.
                if (controller.Board.IsExternalModuleOnline)
                {
                    externalPV = ServiceManager.Controller.Board.UnitConvert(LiquidControlBoard.Instance.ExternalModules[0].Channel.SelectedPressureFunctionalItem.VarMgr.Ref.PV.Value, LiquidControlBoard.Instance.ExternalModules[0].Channel.SelectedPressureFunctionalItem.VarMgr.Ref.PV.Unit, controller.PressureUnit);
                }
                else
                {
                    externalPV = ServiceManager.Controller.Board.UnitConvertFromKPa(LiquidControlBoard.Instance.PV_kPaBeforeExpander, controller.PressureUnit);
                }

                // Formatted with the controller's decimals, followed by a space and the unit name.
                loadVolumeExpanderInfo.ExternalPVText = XConvert.ToString(externalPV, controller.Decimals, true) + " " + controller.PressureUnitName;
                // Internal pressure is in kPa in IPMH's own pressure type. When that type differs
                // from the controller's and the controller shows absolute, atmosphere is added.
                // Example: 250 kPa gauge with 101.3 kPa atmosphere gives 351.3 kPa absolute. The
                // reverse case, absolute to gauge, is not adjusted.
                double internalPV = LiquidControlBoard.Instance.Livedata.IPMH_kPa_InnerPType;
                double atm = controller.Board.GetAtmosphere_kPa_Abs();
                if (LiquidControlBoard.Instance.IPMH.Channel.PType != controller.PressureType && controller.PressureType == PressureType.a)
                {
                    internalPV += atm;
                }
                // Converted from kPa to the controller unit and formatted like the external text,
                // but with two spaces before the unit name.
                loadVolumeExpanderInfo.InternalPVText = XConvert.ToString(ServiceManager.Controller.Board.UnitConvertFromKPa(internalPV, controller.PressureUnit), controller.Decimals, true) + "  " + controller.PressureUnitName;
                //LiquidControlBoard.Instance.ExpanderErrorCode：0.正常 2.压力过低 3.当前状态不满足进行扩容
                loadVolumeExpanderInfo.ExpanderStep = (int)liquidBoardLiveData.ExpanderStep;
                // Error code from the board, passed through unchanged; the NormalDisplay check in
                // GetLiveData requires it to be 0.
                loadVolumeExpanderInfo.ExpanderErrorCode = liquidBoardLiveData.ExpanderErrorCode;
                // Stage is Stop exactly when the step is None; every other step counts as Running.
                loadVolumeExpanderInfo.ExecuteStage = liquidBoardLiveData.ExpanderStep == ExpanderStepEnum.None ? ReciprocationExecuteStage.Stop : ReciprocationExecuteStage.Runing;
                loadVolumeExpanderInfo.IsBoardStopOutput = liquidBoardLiveData.IsBoardStopOutput;
            }
            return loadVolumeExpanderInfo;
        }
        /// <summary>
        /// 获取校准使用的PM测量值
        /// CalibrationIsStabled 校准过程中控制和卸压的状态值
        /// </summary>
        static double GetCalibrationPMValue()
        {
            // NaN is returned when no calibration item is selected, and the stability flags are
            // left untouched in that case.
            double CalibrationPMValue = double.NaN;
            // The atmosphere used for vent stability. Both board branches overwrite this whenever
            // a calibration item exists, so the 100 kPa start value is not used in the reading
            // below.
            double subAtmKpa = 100;


            // First feeds the selected PM's raw reading into the calibration item, then updates
            // the stability flags from the item's PV, then returns that PV in the controller unit.
            if (ServiceManager.CalibrationPFItem != null)
            {
                // Liquid board: calibrating the BPM feeds the board atmosphere as an absolute kPa
                // value. Any other PM feeds the current control module's raw pressure in the
                // board's controlling pressure type.
                if (ServiceManager.Controller.Board.IsLiquidControl)
                {
                    // The liquid board's atmosphere becomes the offset used to make absolute PVs
                    // relative during venting.
                    var livedata = LiquidControlBoard.Instance.Livedata;
                    subAtmKpa = livedata.Atmosphere;
                    if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.BPM)
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(PressureType.a, PressureUnit.kPa, new double[] { livedata.Atmosphere });
                    }
                    else
                        ServiceManager.CalibrationPFItem.SetProcessValues(livedata.CtrllingPressureType, PressureUnit.kPa, new double[] { livedata.CurrentCtrlModulePressureRaw });
                }
                else
                {
                    // Gas board: the BPM pressure in absolute kPa is the atmosphere offset. The
                    // raw value fed depends on which PM type is under calibration.
                    var livedata = GasControlBoard.Instance.Livedata;
                    subAtmKpa = livedata.BPMPressure_kPa_Abs;
                    // BPM calibration uses the raw BPM reading as absolute kPa.
                    if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.BPM)
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(PressureType.a, PressureUnit.kPa, new double[] { livedata.CalibrationData.BPMRaw_kPa });
                    }
                    else if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.IPM)
                    {
                        // IPM calibration asks the board for its atmosphere on every pass. If the
                        // command fails, SetProcessValues is skipped and the item keeps its
                        // previous value.
                        double atm = double.NaN;
                        float boardAtm = 0, boardAtmAux = 0;
                        // Only the first out value is used; the auxiliary atmosphere is read and
                        // discarded.
                        if (GasControlBoard.Commands.GetBoardATM(out boardAtm, out boardAtmAux))
                        {
                            atm = boardAtm;
                            ServiceManager.CalibrationPFItem.SetProcessValues(PressureType.a, PressureUnit.kPa, new double[] { atm });
                        }
                    }
                    else
                    {
                        // IPMA2 maps to the IPMH raw value, IPMA1 to IPML and EPM to EPM. Any
                        // other type feeds NaN, so the item's PV becomes NaN.
                        double rawValue = double.NaN;
                        if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.IPMA2)
                            rawValue = livedata.CalibrationData.IPMHRaw_kPa;
                        else if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.IPMA1)
                            rawValue = livedata.CalibrationData.IPMLRaw_kPa;
                        else if (ServiceManager.CalibrationPMType == Common.Enum.BoardPMType.EPM)
                            rawValue = livedata.CalibrationData.EPMRaw_kPa;
                        // Fed in the board's current controlling pressure type, in kPa.
                        ServiceManager.CalibrationPFItem.SetProcessValues(livedata.CtrllingPressureType, PressureUnit.kPa, new double[] { rawValue });
                    }
                }

                // Each status clears the flag it does not own. Controlling evaluates only control
                // stability, Venting evaluates only vent stability, and every other status clears
                // both.
                if (ServiceManager.Controller.Status == ControllerRunningStatus.Controlling)
                {
                    // The PV must be a TPressureVar and a control stability object must exist;
                    // otherwise both flags are cleared.
                    if (ServiceManager.CalibrationPFItem?.VarMgr.Ref.PV is TPressureVar PV && ServiceManager.CalibrationControlStability is not null)
                    {
                        // Each pass feeds one kPa sample to the stability object, so its history
                        // fills at the publishing rate.
                        ServiceManager.CalibrationControlStability.Execute(PV.Value_kPa);
                        // Arrival is judged against the board's nominal target pressure in kPa.
                        ServiceManager.CalibrationControlIsStabled = ServiceManager.CalibrationControlStability?.IsTargetArrived(ServiceManager.Controller.Board.TargetParams.NominalTargetPressure_kPa);
                        ServiceManager.CalibrationVentIsStabled = false;
                    }
                    else
                    {
                        ServiceManager.CalibrationControlIsStabled = false;
                        ServiceManager.CalibrationVentIsStabled = false;
                    }
                }
                else if (ServiceManager.Controller.Status == ControllerRunningStatus.Venting)
                {
                    // Venting needs the calibration PM, the item and a vent stability object; if
                    // any is missing, both flags are cleared.
                    if (ServiceManager.CalibrationPM != null && ServiceManager.CalibrationPFItem != null && ServiceManager.CalibrationVentStability != null)
                    {
                        // A PV that is not a pressure variable clears both flags as well.
                        if (ServiceManager.CalibrationPFItem.VarMgr.Ref.PV is TPressureVar PV)
                        {
                            // Absolute PVs have the atmosphere subtracted so venting is judged
                            // towards 0; gauge PVs are used as they are. Example: 101.5 kPa
                            // absolute with 101.3 kPa atmosphere gives 0.2.
                            double pvValue = ServiceManager.CalibrationPFItem.PType == PressureType.a ? PV.Value_kPa - subAtmKpa : PV.Value_kPa;
                            ServiceManager.CalibrationVentStability.Execute(pvValue);
                            // The PM's own pressure type and unit decide how its full scale is
                            // turned into a tolerance.
                            var ptype = ServiceManager.CalibrationPM.Channel.PType;
                            var pUnit = ServiceManager.CalibrationPM.Channel.PUnit;
                            // The PM range's largest absolute value is converted to kPa as the
                            // base for the tolerance.
                            var pmmaxResult = ServiceManager.Controller.Board.UnitConvertToKPa(ServiceManager.CalibrationPM.Channel.Range.MaxAbsValue, pUnit);
                            // Tolerance is 0.0005 of the full scale, with atmosphere removed first
                            // for absolute PMs. Example: a gauge PM of 1000 kPa gives 0.5 kPa; an
                            // absolute PM of 200 kPa with 100 kPa atmosphere gives 0.05 kPa.
                            var result = ptype == PressureType.a ? (pmmaxResult - subAtmKpa) * 0.0005 : (pmmaxResult * 0.0005);
                            //MPC归0
                            result = XMath.IsLess(Math.Abs(result), 0.00005) ? 0.00005 : Math.Abs(result);
                            // The tolerance has been taken as an absolute value with a floor of
                            // 0.00005 kPa, e.g. 0.00001 is raised to 0.00005, so the check never
                            // uses a zero tolerance. Vent stability is then judged against target
                            // 0.
                            ServiceManager.CalibrationVentIsStabled = ServiceManager.CalibrationVentStability?.IsTargetArrived(0, result);
                            ServiceManager.CalibrationControlIsStabled = false;
                        }
                        else
                        {
                            ServiceManager.CalibrationControlIsStabled = false;
                            ServiceManager.CalibrationVentIsStabled = false;
                        }
                    }
                    else
                    {
                        ServiceManager.CalibrationControlIsStabled = false;
                        ServiceManager.CalibrationVentIsStabled = false;
                    }
                }
                else
                {
                    // Any status other than Controlling or Venting clears both calibration flags.
                    ServiceManager.CalibrationControlIsStabled = false;
                    ServiceManager.CalibrationVentIsStabled = false;
                }

                // The returned value is the item's PV converted from the item's unit to the
                // controller's unit. When the gas IPM command fails, this is the value fed on an
                // earlier pass.
                CalibrationPMValue = ServiceManager.Controller.Board.UnitConvert(ServiceManager.CalibrationPFItem.VarMgr.Ref.PV.Value, ServiceManager.CalibrationPFItem.PUnit, ServiceManager.Controller.PressureUnit);
            }
            return CalibrationPMValue;
        }

        /// <summary>
        /// 获取自动量程的步骤信息
        /// </summary>
        /// <param name="liveData">从外面拷贝的LiveData</param>
        /// <returns></returns>
        public static NngAutoStepRunningInfo GetNngAutoStepInfo(NngLiveData liveData)
        {
            // Reads the running state and counters from the AutoStepManager singleton; indexes are
            // kept 0-based until the end, where they become 1-based for display.
            NngAutoStepRunningInfo stepInfo = new NngAutoStepRunningInfo();
            stepInfo.RunningState = AutoStepManager.Instance.RunningState;
            // WaitingPointReached is reported as ManualStopped when the control status, taken from
            // the already filled liveData, is neither Controlling nor Venting.
            if (stepInfo.RunningState == AutoStepRunningState.WaitingPointReached
                && liveData.ControlStatus != ControllerRunningStatus.Controlling && liveData.ControlStatus != ControllerRunningStatus.Venting)
            {
                stepInfo.RunningState = AutoStepRunningState.ManualStopped;
            }
            // Cycle counters are copied before the 1-based adjustment at the end.
            stepInfo.CyclesCount = AutoStepManager.Instance.RunningInfo.Cycles;
            stepInfo.CyclesIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
            // In round-trip mode the step list holds every point twice, once up and once down, so
            // the count shown is half. For example, 10 step points are shown as 5.
            stepInfo.PointCount = AutoStepManager.Instance.Option.TravelMode == TravelMode.RoundTrip
                ? AutoStepManager.Instance.RunningInfo.StepPointsCount / 2
                : AutoStepManager.Instance.RunningInfo.StepPointsCount;
            // Raw 0-based index into the full step list, used below before it is turned into a
            // display index.
            stepInfo.PointIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;

            // Step points are stored in the step option's range unit and converted to the
            // controller unit for display.
            PressureUnit controllerUnit = ServiceManager.Controller.PressureUnit;
            // If the range unit is not a PressureUnit, stepUnit is null and is passed to
            // UnitConvert as null.
            PressureUnit stepUnit = AutoStepManager.Instance.RunningInfo.Option.RangeUnit as PressureUnit;
            int controllerDecimals = ServiceManager.Controller.Decimals;

            // Previous and next points are computed only while there are step points and the run
            // is neither stopped nor completed; otherwise both stay unset.
            if (AutoStepManager.Instance.RunningInfo.StepPoints.Count > 0 && AutoStepManager.Instance.RunningState != AutoStepRunningState.Stopped && AutoStepManager.Instance.RunningState != AutoStepRunningState.Completed)
            {
                // Direction of the current point, read with the raw index before the display
                // adjustment.
                stepInfo.IsUpProcess = AutoStepManager.Instance.RunningInfo.StepPoints[stepInfo.PointIndex].IsUpProcess;
                var steppoints = AutoStepManager.Instance.RunningInfo.StepPoints;
                int cycles = AutoStepManager.Instance.RunningInfo.Cycles;
                int cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
                int stepPointsIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
                int stepPointsCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;

                // A previous point exists unless this is the very first point of the first cycle;
                // the index from CalculateMoveToPrevious is used only if it falls inside the list.
                if (cycleIndex >= 0 && (stepPointsIndex > 0 || (cycleIndex > 0)))
                {
                    // The returned index is range-checked before use.
                    var prevIndex = AutoStepManager.Instance.RunningInfo.CalculateMoveToPrevious();
                    if (prevIndex >= 0 && prevIndex < steppoints.Count)
                    {
                        stepInfo.PreviousPoint = ServiceManager.Controller.Board.UnitConvert(steppoints[prevIndex].Value, stepUnit, controllerUnit).ToString(controllerDecimals, true);
                    }
                }
                // A next point exists when Cycles is 0, when this is not the last cycle, or when
                // this is the last cycle but not the last point. Example: Cycles 2, CycleIndex 1,
                // index 9 of 10 gives no next point.
                if (cycles == 0 || (cycleIndex + 1 < cycles && stepPointsIndex + 1 <= stepPointsCount) || (cycleIndex + 1 == cycles && stepPointsIndex + 1 < stepPointsCount))
                {
                    // The returned index is range-checked before use.
                    var nextIndex = AutoStepManager.Instance.RunningInfo.CalculateMoveToNextIndex();
                    if (nextIndex >= 0 && nextIndex < steppoints.Count)
                    {
                        stepInfo.NextPoint = ServiceManager.Controller.Board.UnitConvert(steppoints[nextIndex].Value, stepUnit, controllerUnit).ToString(controllerDecimals, true);
                    }
                }
            }

            // Converts the point index to 1-based. In round-trip mode, positions past the midpoint
            // are mirrored so the return leg counts back down. With 10 steps (5 shown), raw 7
            // gives 8 and then 10-8+1 = 3, and raw 9 gives 10 and then 1.
            stepInfo.PointIndex++;
            // Only round-trip mode mirrors the index; one-way runs keep the plain 1-based
            // position.
            if (AutoStepManager.Instance.Option.TravelMode == TravelMode.RoundTrip && stepInfo.PointIndex > stepInfo.PointCount)
            {
                // The mirror uses the full StepPointsCount, not the halved PointCount.
                stepInfo.PointIndex = AutoStepManager.Instance.RunningInfo.StepPointsCount - stepInfo.PointIndex + 1;
            }
            // Cycle index becomes 1-based for display.
            stepInfo.CyclesIndex++;

            return stepInfo;
        }

        /// <summary>
        /// 获取PM通讯状态
        /// Bit0:IPM-H 在线状态  0 —— 不在线， 1 —— 在线
        /// Bit1:IPM-L 在线状态 液压是IPMA2
        /// Bit2:BPM在线状态 液压是IPMH
        /// Bit3:EPM在线状态
        /// Bit4:正压源PM在线状态
        /// Bit5:负压源PM在线状态
        /// </summary>
        /// <returns></returns>
        public static byte GetPMStatus()
        {
            // Bit layout, from bit 0 up: internal module 0, internal module 1, atmospheric
            // reference, external module, and on gas boards only the positive and vacuum supply
            // PMs. Example: modules 0 and the reference online gives 0b0000_0101 = 5.
            byte status = 0;
            // InternalModules is indexed at 0 and 1 directly, so the board must expose at least
            // two internal modules.
            if (ServiceManager.Controller.Board.InternalModules[0].IsOnline)
                status |= 0b_0000_0001;
            if (ServiceManager.Controller.Board.InternalModules[1].IsOnline)
                status |= 0b_0000_0010;
            if (ServiceManager.Controller.Board.ATMRefModule.IsOnline)
                status |= 0b_0000_0100;
            if (ServiceManager.Controller.Board.IsExternalModuleOnline)
                status |= 0b_0000_1000;
            // Supply PM bits 4 and 5 exist only for gas boards; on liquid boards they stay 0.
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (GasControlBoard.Instance.PositiveSupplyPM.IsOnline)
                {
                    status |= 0b_0001_0000;
                }
                if (GasControlBoard.Instance.VaccumSupplyPM.IsOnline)
                {
                    status |= 0b_0010_0000;
                }
            }
            // GetRealTimeInfo tests these same bit positions to choose which module blocks to
            // fill.
            return status;
        }

        /// <summary>
        /// 获取扩展接口状态
        /// Bit0:隔离阀			反馈信号	0——关闭， 1	—— 开启
        /// Bit1:校准				状态
        /// Bit2:DO3				状态		0—— 不打开， 1	—— 打开
        /// Bit3:DO2				状态		0—— 不打开， 1	—— 打开
        /// Bit4:DO1				状态		0—— 不打开， 1	—— 打开
        /// Bit5:DRV2				状态		0—— 不打开， 1	—— 打开
        /// Bit6:DRV1				状态		0—— 不打开， 1	—— 打开
        /// Bit7:控压电磁阀		状态		0—— 不打开， 1	—— 打开
        /// </summary>
        /// <returns></returns>
        public static byte GetExtendInterfaceStatus()
        {
            // Bits 7 to 2 map CPS, DRV1, DRV2, DO1, DO2 and DO3 on/off. Example: CPS and DO1 on
            // with the switch off gives 0x80|0x10|0x02 = 0x92.
            byte status = 0;
            // Each output is looked up by its string name in the DOs collection.
            if (ExtendInterfaceService.Instance.DOs["CPS"].IsOn)
                status |= 0b_1000_0000;
            if (ExtendInterfaceService.Instance.DOs["DRV1"].IsOn)
                status |= 0b_0100_0000;
            if (ExtendInterfaceService.Instance.DOs["DRV2"].IsOn)
                status |= 0b_0010_0000;
            if (ExtendInterfaceService.Instance.DOs["DO1"].IsOn)
                status |= 0b_0001_0000;
            if (ExtendInterfaceService.Instance.DOs["DO2"].IsOn)
                status |= 0b_0000_1000;
            if (ExtendInterfaceService.Instance.DOs["DO3"].IsOn)
                status |= 0b_0000_0100;
            // Bit 1 is set on every call, with no condition.
            status |= 0b_0000_0010;
            // Bit 0 reflects the board's switch status being TurnOn, not a DO output.
            if (ServiceManager.Controller.Board.SwitchStatus == Obdalio.Core.Switch.SwitchStatus.TurnOn)
                status |= 0b_0000_0001;
            return status;
        }

        /// <summary>
        /// 获取是每个输出对应的输出模式
        /// </summary>
        /// <returns></returns>
        static List<ExtendInterfaceOutputMode> GetExtendInterfaceMode()
        {
            // Position in the list identifies the output: CPS, DRV1, DRV2, DO1, DO2, DO3, which is
            // the reverse of the bit order used in GetExtendInterfaceStatus.
            List<ExtendInterfaceOutputMode> modes = new();
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.CPSInterface.RunningMode.Mode));
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs[nameof(ExtendInterfaceIOName.DRV1)].RunningMode.Mode));
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs[nameof(ExtendInterfaceIOName.DRV2)].RunningMode.Mode));
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs[nameof(ExtendInterfaceIOName.DO1)].RunningMode.Mode));
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs[nameof(ExtendInterfaceIOName.DO2)].RunningMode.Mode));
            modes.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs[nameof(ExtendInterfaceIOName.DO3)].RunningMode.Mode));
            return modes;
        }
        /// <summary>
        /// Maps the interface's internal running mode to the message enum. Any mode not listed in
        /// the switch, including new ones added later, is reported as Constant.
        /// </summary>
        static ExtendInterfaceOutputMode ConvertExtendInterfaceOutputMode(ExtendInterfaceRunningMode runingmode)
        {
            // Constant is the fallback result.
            ExtendInterfaceOutputMode result = ExtendInterfaceOutputMode.Constant;
            switch (runingmode)
            {
                case ExtendInterfaceRunningMode.CheckingSet:
                    result = ExtendInterfaceOutputMode.CheckingSetUp;
                    break;
                case ExtendInterfaceRunningMode.CalFinished:
                    result = ExtendInterfaceOutputMode.CalibrationFinished;
                    break;
                case ExtendInterfaceRunningMode.CalOffset:
                    result = ExtendInterfaceOutputMode.CalibrationOffset;
                    break;
                case ExtendInterfaceRunningMode.Constant:
                    result = ExtendInterfaceOutputMode.Constant;
                    break;
                case ExtendInterfaceRunningMode.ElectricalMasterr:
                    result = ExtendInterfaceOutputMode.ElectricalMaster;
                    break;
                case ExtendInterfaceRunningMode.FailPass:
                    result = ExtendInterfaceOutputMode.ElectricalMaster;
                    break;
                case ExtendInterfaceRunningMode.MakeSelection:
                    result = ExtendInterfaceOutputMode.MakeSelectionOutput;
                    break;
                case ExtendInterfaceRunningMode.Set:
                    result = ExtendInterfaceOutputMode.SetLowerPressureRange;
                    break;
                case ExtendInterfaceRunningMode.Span:
                    result = ExtendInterfaceOutputMode.SetHigherPressureRange;
                    break;
                case ExtendInterfaceRunningMode.MoveOutExpander:
                    result = ExtendInterfaceOutputMode.MoveOutExpander;
                    break;
                case ExtendInterfaceRunningMode.ReceiveFrDo:
                    result = ExtendInterfaceOutputMode.ReceiveFrDo;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取手动步骤配置
        /// </summary>
        /// <returns></returns>
        private static NngManualStepInfo GetManualStepInfo()
        {
            // Builds the manual step section and, as a side effect, pushes the clamped value step
            // and the current pressure type into the live manual step objects on every pass.
            NngManualStepInfo manualStepInfo = new NngManualStepInfo();

            // Current manual step mode, copied as it is.
            manualStepInfo.ManualStepMode = ServiceManager.ManualStep.ManualStepMode;
            // The configured step size is stored in kPa and converted below.
            var manuStepData = UserConfigManager.GetControllerManualStepConfig();
            int Decimals = ServiceManager.Controller.Decimals;
            PressureType ptype = ServiceManager.Controller.ControlOption.PressureType;
            PressureUnit pUnit = ServiceManager.Controller.PressureUnit;

            // The span of this range is the upper limit for a single value step.
            var setpointRange = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            // The configured kPa step is converted to the controller unit and rounded to the
            // controller's decimals.
            var valueStepResult = Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(manuStepData.ValueModeStepValueKPa, pUnit), Decimals);
            // Span as a positive number, whichever bound is larger.
            var valueAbsResult = Math.Abs(setpointRange.Urv - setpointRange.Lrv);
            // Smallest step the display can show: 10^-Decimals, e.g. 0.01 for 2 decimals.
            var decimalslist = Math.Pow(10, ServiceManager.Controller.Decimals * -1);
            //需求3.21.001.004 测试量程为0-1.008kpa,G模式，在手动步进单次步进设为1kpa时，单步之后控制目标会变为2kpa，需求要求限制最大只能为1kpa ,其他量程也一样限制当自身量程范围
            if (valueStepResult > valueAbsResult)
            {
                // Step is first capped at the span, e.g. a 1 kPa step on a 0 to 1.008 range stays
                // 1, while a 1.2 step becomes 1.008.
                valueStepResult = valueAbsResult;
            }
            //需求3.21.001.004 需求要求最小只能为控制器实际支持的最小单位。实际最小单位是0.01
            if (valueStepResult < decimalslist)
            {
                // It is then raised to the minimum, e.g. a step rounding to 0.00 with 2 decimals
                // becomes 0.01. Because this runs second, the minimum wins if the span is smaller
                // than it.
                valueStepResult = decimalslist;
            }

            // Only applies when the active manual step is a ValueStep.
            var valueStep = ServiceManager.ManualStep.ManualStep as ValueStep;
            if (valueStep != null)
            {
                // The clamped value is written back only when it differs, so the live step always
                // matches what is published.
                if (valueStep.StepValue != valueStepResult)
                    valueStep.SetStep(valueStepResult);
            }
            // The text is published in every mode, even when the active step is not a ValueStep.
            manualStepInfo.ValueStep.ValueStepText = valueStepResult.ToString(ServiceManager.DoubleToStrFormat);

            // Only applies when the active manual step is a CustomStep.
            var customStep = ServiceManager.ManualStep.ManualStep as CustomStep;
            if (customStep != null)
            {
                // The pressure type is set before the neighbouring points are read, since the
                // points are read in that type.
                customStep.SetPType(ptype);
                double nextPointValue = customStep.NextPoint;
                double nPreviousPointValue = customStep.PreviousPoint;
                // NaN points, meaning no such point, become empty strings; otherwise kPa is
                // converted, rounded and formatted.
                manualStepInfo.CustomStep.NextPointText = double.IsNaN(nextPointValue) ? string.Empty : Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(nextPointValue, pUnit), Decimals).ToString(ServiceManager.DoubleToStrFormat);
                manualStepInfo.CustomStep.PreviousPointText = double.IsNaN(nPreviousPointValue) ? string.Empty : Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(nPreviousPointValue, pUnit), Decimals).ToString(ServiceManager.DoubleToStrFormat);
                manualStepInfo.CustomStep.Count = customStep.PointCount;
                // Index is shown 1-based; a negative index, meaning no point selected, is shown as
                // 0.
                manualStepInfo.CustomStep.Index = customStep.PointIndex < 0 ? 0 : customStep.PointIndex + 1;
            }

            return manualStepInfo;
        }

        /// <summary>
        /// 获取统计数据
        /// </summary>
        /// <returns></returns>
        private static NngStatisticsInfo GetStatisticsInfo()
        {
            // All statistics fields stay at their defaults when the controller has no Statistics
            // object.
            NngStatisticsInfo statisticsInfo = new NngStatisticsInfo();

            PressureUnit pUnit = ServiceManager.Controller.PressureUnit;
            Statistics statistics = ServiceManager.Controller.Statistics;
            RateUnit rateUnit = UserConfigManager.GetPersonalizationConfig().RUnit;
            // Each kPa statistic is converted to the controller's current unit.
            if (statistics != null)
            {
                statisticsInfo.MaxValue = ServiceManager.Controller.Board.UnitConvertFromKPa(statistics.MaxValue, pUnit);
                statisticsInfo.MinValue = ServiceManager.Controller.Board.UnitConvertFromKPa(statistics.MinValue, pUnit);

                statisticsInfo.AverageValue = ServiceManager.Controller.Board.UnitConvertFromKPa(statistics.Average, pUnit);

                // Change rate is converted from kPa per second to the controller unit per second,
                // then from per-second to the user's rate unit.
                statisticsInfo.ChangeRate = Unit.Convert(ServiceManager.Controller.Board.UnitConvertFromKPa(statistics.ChangeRate, pUnit), RateUnit._1_s, rateUnit);
                // Peak-to-peak is computed from the already converted max and min, so it is in the
                // controller unit too.
                statisticsInfo.PeakToPeak = statisticsInfo.MaxValue - statisticsInfo.MinValue;
            }

            return statisticsInfo;
        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <param name="pmStatus"></param>
        /// <returns></returns>
        private static NngRealTimeInfo GetRealTimeInfo(byte pmStatus)
        {
            // Fills the module blocks whose PM status bits are set; for offline modules only the
            // value and filtered texts are set to "---", and the numeric fields keep their
            // defaults.
            NngRealTimeInfo realTimeInfo = new NngRealTimeInfo();
            PressureType pressureType = ServiceManager.Controller.PressureType;
            PressureUnit pUnit = ServiceManager.Controller.PressureUnit;
            // Liquid boards also report accumulator, pump, piston and switch values; gas boards
            // report supply sources and switch values.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                LiquidControlBoard liquid = LiquidControlBoard.Instance;
                LiquidBoardLiveData liveData = LiquidControlBoard.Instance.Livedata;
                // The accumulator is always converted to MPa, regardless of the user's display
                // unit.
                realTimeInfo.Accumulator_MPa = ServiceManager.Controller.Board.UnitConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, PressureUnit.MPa);
                // Inverted so true means the accumulator is outside its working range.
                realTimeInfo.AccumulatorOverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;
                realTimeInfo.Pin = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.PumpSourcePressure, pUnit);
                realTimeInfo.Pctl = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.SuperchargeFrontPressure, pUnit);
                realTimeInfo.PistonPosition = liveData.PistonPosition;
                realTimeInfo.SwitchOpenValue = ServiceManager.Controller.Board.UnitConvertFromKPa(liquid.SwitchAction.OpenValue.Value_kPa, pUnit);
                realTimeInfo.SwitchOpenValueDecimals = liquid.SwitchAction.OpenValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchCloseValue = ServiceManager.Controller.Board.UnitConvertFromKPa(liquid.SwitchAction.ClosedValue.Value_kPa, pUnit);
                realTimeInfo.SwitchCloseValueDecimals = liquid.SwitchAction.ClosedValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchingValueType = (int)liquid.Livedata.SwitchingValueType;
                realTimeInfo.SwitchActionValue = ServiceManager.Controller.Board.UnitConvertFromKPa(liquid.SwitchAction.ActionValue.Value_kPa, pUnit);
                realTimeInfo.SwitchActionValueDecimals = liquid.SwitchAction.ActionValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchStatus = liquid.SwitchStatus;
                // Bit 0 of the PM status, set in GetPMStatus from internal module 0.
                if ((pmStatus & 0b_0000_0001) == 1)
                {
                    var ipmh = liquid.IPMH;
                    // The numeric value comes from the channel's variable manager, while the texts
                    // below come from the selected functional item.
                    realTimeInfo.IPMH_PValue = ipmh.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.IPMH_IsOverRange = ipmh.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.IPMH_PValueText = ipmh.Channel.SelectedPressureFunctionalItem.VarMgr.Ref.PV.ValueText;
                    // Filtered text is null when the item, its function manager or its Filter
                    // function is missing.
                    realTimeInfo.IPMH_FilterPValueText = ipmh.Channel.SelectedPressureFunctionalItem?.FuncMgr?.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    // ".a" is added to the unit name only for absolute channels whose unit type is
                    // Time; other units are shown by their plain name.
                    realTimeInfo.IPMH_UnitText = (ipmh.Channel.PType == PressureType.a && ipmh.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipmh.Channel.PUnit.Name}.a" : ipmh.Channel.PUnit.Name;
                    realTimeInfo.IPMH_UnitCommunicationText = (ipmh.Channel.PType == PressureType.a && ipmh.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipmh.Channel.PUnit.CommunicationName}.a" : ipmh.Channel.PUnit.CommunicationName;
                    realTimeInfo.IPMH_UnitId = ipmh.Channel.PUnit.Id;
                    realTimeInfo.IPMH_PType = ipmh.Channel.PType;
                    realTimeInfo.IPMH_Digits = ipmh.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.IPMH_Decimals = ipmh.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    // Offline placeholder; clients see "---" instead of a stale or zero value.
                    realTimeInfo.IPMH_PValueText = "---";
                    realTimeInfo.IPMH_FilterPValueText = "---";
                }
                if ((pmStatus & 0b_0000_0010) == 2)
                {
                    var ipml = liquid.IPML;
                    realTimeInfo.IPML_PValue = ipml.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.IPML_IsOverRange = ipml.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.IPML_PValueText = ipml.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.IPML_FilterPValueText = ipml.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.IPML_UnitText = (ipml.Channel.PType == PressureType.a && ipml.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipml.Channel.PUnit.Name}.a" : ipml.Channel.PUnit.Name;
                    realTimeInfo.IPML_UnitCommunicationText = (ipml.Channel.PType == PressureType.a && ipml.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipml.Channel.PUnit.CommunicationName}.a" : ipml.Channel.PUnit.CommunicationName;
                    realTimeInfo.IPML_UnitId = ipml.Channel.PUnit.Id;
                    realTimeInfo.IPML_PType = ipml.Channel.PType;
                    realTimeInfo.IPML_Digits = ipml.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.IPML_Decimals = ipml.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.IPML_PValueText = "---";
                    realTimeInfo.IPML_FilterPValueText = "---";
                }
                // Bit 2 matches the ATMRefModule check in GetPMStatus.
                if ((pmStatus & 0b_0000_0100) == 4)
                {
                    // The atmospheric reference module of the liquid board fills the Baro fields.
                    var atmBpm = liquid.ATMRefModule;//液压机器都是bpm
                    realTimeInfo.Baro_PValue = atmBpm.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.Baro_IsOverRange = atmBpm.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.Baro_PValueText = atmBpm.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.Baro_FilterPValueText = atmBpm.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.Baro_UnitText = (atmBpm.Channel.PType == PressureType.a && atmBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{atmBpm.Channel.PUnit.Name}.a" : atmBpm.Channel.PUnit.Name;
                    realTimeInfo.Baro_UnitCommunicationText = (atmBpm.Channel.PType == PressureType.a && atmBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{atmBpm.Channel.PUnit.CommunicationName}.a" : atmBpm.Channel.PUnit.CommunicationName;
                    realTimeInfo.Baro_UnitId = atmBpm.Channel.PUnit.Id;
                    realTimeInfo.Baro_PType = atmBpm.Channel.PType;
                    realTimeInfo.Baro_Digits = atmBpm.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.Baro_Decimals = atmBpm.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.Baro_PValueText = "---";
                    realTimeInfo.Baro_FilterPValueText = "---";
                }
                // Bit 3 means the external module is online, so ExternalModules[0] is read only
                // then.
                if ((pmStatus & 0b_0000_1000) == 8)
                {
                    var balancerBpm = liquid.ExternalModules[0];
                    realTimeInfo.ExtPM_PValue = balancerBpm.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.ExtPM_IsOverRange = balancerBpm.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.ExtPM_PValueText = balancerBpm.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.ExtPM_FilterPValueText = balancerBpm.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.ExtPM_UnitText = (balancerBpm.Channel.PType == PressureType.a && balancerBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{balancerBpm.Channel.PUnit.Name}.a" : balancerBpm.Channel.PUnit.Name;
                    realTimeInfo.ExtPM_UnitCommunicationText = (balancerBpm.Channel.PType == PressureType.a && balancerBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{balancerBpm.Channel.PUnit.CommunicationName}.a" : balancerBpm.Channel.PUnit.CommunicationName;
                    realTimeInfo.ExtPM_UnitId = balancerBpm.Channel.PUnit.Id;
                    realTimeInfo.ExtPM_Ptype = balancerBpm.Channel.PType;
                    realTimeInfo.ExtPM_Digits = balancerBpm.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.ExtPM_Decimals = balancerBpm.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.ExtPM_PValueText = "---";
                    realTimeInfo.ExtPM_FilterPValueText = "---";
                }
            }
            else
            {
                GasControlBoard gasControlBoard = GasControlBoard.Instance;
                GasBoardLiveData gasBoardLiveData = GasControlBoard.Instance.Livedata;

                // Supply and vacuum source pressures are converted to the controller unit and
                // formatted with the decimals from ServiceManager.
                realTimeInfo.S1 = ServiceManager.Controller.Board.UnitConvertFromKPa(gasBoardLiveData.PSupply_kPa, pUnit);
                realTimeInfo.S1ValueText = realTimeInfo.S1.ToString(ServiceManager.GetGasS1Decimals(), true);
                // Source states are null when the gas live data has no Exception object.
                realTimeInfo.SupplySourceState = (PressureSourceState?)gasControlBoard.Livedata.Exception?.SupplySourceState;
                realTimeInfo.S2 = ServiceManager.Controller.Board.UnitConvertFromKPa(gasBoardLiveData.VSupply_kPa, pUnit);
                realTimeInfo.S2ValueText = realTimeInfo.S2.ToString(ServiceManager.GetGasS2Decimals(), true);
                realTimeInfo.VacuumSourceState = gasControlBoard.Livedata.Exception?.VacuumSourceState;

                // Same per-module layout as the liquid branch; unlike the liquid IPMH block, here
                // the texts come from the channel rather than the selected functional item.
                if ((pmStatus & 0b_0000_0001) == 1)
                {
                    var ipmh = gasControlBoard.IPMH;
                    realTimeInfo.IPMH_PValue = ipmh.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.IPMH_IsOverRange = ipmh.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.IPMH_PValueText = ipmh.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.IPMH_FilterPValueText = ipmh.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.IPMH_UnitText = (ipmh.Channel.PType == PressureType.a && ipmh.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipmh.Channel.PUnit.Name}.a" : ipmh.Channel.PUnit.Name;
                    realTimeInfo.IPMH_UnitCommunicationText = (ipmh.Channel.PType == PressureType.a && ipmh.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipmh.Channel.PUnit.CommunicationName}.a" : ipmh.Channel.PUnit.CommunicationName;
                    realTimeInfo.IPMH_UnitId = ipmh.Channel.PUnit.Id;
                    realTimeInfo.IPMH_PType = ipmh.Channel.PType;
                    realTimeInfo.IPMH_Digits = ipmh.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.IPMH_Decimals = ipmh.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.IPMH_PValueText = "---";
                    realTimeInfo.IPMH_FilterPValueText = "---";
                }
                if ((pmStatus & 0b_0000_0010) == 2)
                {
                    var ipml = gasControlBoard.IPML;
                    realTimeInfo.IPML_PValue = ipml.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.IPML_IsOverRange = ipml.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.IPML_PValueText = ipml.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.IPML_FilterPValueText = ipml.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.IPML_UnitText = (ipml.Channel.PType == PressureType.a && ipml.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipml.Channel.PUnit.Name}.a" : ipml.Channel.PUnit.Name;
                    realTimeInfo.IPML_UnitCommunicationText = (ipml.Channel.PType == PressureType.a && ipml.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{ipml.Channel.PUnit.CommunicationName}.a" : ipml.Channel.PUnit.CommunicationName;
                    realTimeInfo.IPML_UnitId = ipml.Channel.PUnit.Id;
                    realTimeInfo.IPML_PType = ipml.Channel.PType;
                    realTimeInfo.IPML_Digits = ipml.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.IPML_Decimals = ipml.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.IPML_PValueText = "---";
                    realTimeInfo.IPML_FilterPValueText = "---";
                }
                if ((pmStatus & 0b_0000_0100) == 4)
                {
                    var atmBpm = gasControlBoard.ATMRefModule;
                    realTimeInfo.Baro_PValue = atmBpm.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.Baro_IsOverRange = atmBpm.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.Baro_PValueText = atmBpm.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.Baro_FilterPValueText = atmBpm.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.Baro_UnitText = (atmBpm.Channel.PType == PressureType.a && atmBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{atmBpm.Channel.PUnit.Name}.a" : atmBpm.Channel.PUnit.Name;
                    realTimeInfo.Baro_UnitCommunicationText = (atmBpm.Channel.PType == PressureType.a && atmBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{atmBpm.Channel.PUnit.CommunicationName}.a" : atmBpm.Channel.PUnit.CommunicationName;
                    realTimeInfo.Baro_UnitId = atmBpm.Channel.PUnit.Id;
                    realTimeInfo.Baro_PType = atmBpm.Channel.PType;
                    realTimeInfo.Baro_Digits = atmBpm.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.Baro_Decimals = atmBpm.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.Baro_PValueText = "---";
                    realTimeInfo.Baro_FilterPValueText = "---";
                }
                if ((pmStatus & 0b_0000_1000) == 8)
                {
                    var balancerBpm = gasControlBoard.ExternalModules[0];
                    realTimeInfo.ExtPM_PValue = balancerBpm.Channel.VarMgr.Ref.PV.Value;
                    realTimeInfo.ExtPM_IsOverRange = balancerBpm.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    realTimeInfo.ExtPM_PValueText = balancerBpm.Channel.VarMgr.Ref.PV.ValueText;
                    realTimeInfo.ExtPM_FilterPValueText = balancerBpm.Channel.FuncMgr.GetProcessFunction<Filter>()?.TargetVar.ValueText;
                    realTimeInfo.ExtPM_UnitText = (balancerBpm.Channel.PType == PressureType.a && balancerBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{balancerBpm.Channel.PUnit.Name}.a" : balancerBpm.Channel.PUnit.Name;
                    realTimeInfo.ExtPM_UnitCommunicationText = (balancerBpm.Channel.PType == PressureType.a && balancerBpm.Channel.PUnit.PUnitType == PressureUnitType.Time) ? $"{balancerBpm.Channel.PUnit.CommunicationName}.a" : balancerBpm.Channel.PUnit.CommunicationName;
                    realTimeInfo.ExtPM_UnitId = balancerBpm.Channel.PUnit.Id;
                    realTimeInfo.ExtPM_Ptype = balancerBpm.Channel.PType;
                    realTimeInfo.ExtPM_Digits = balancerBpm.Channel.SelectedFunctionalItem.Digits;
                    realTimeInfo.ExtPM_Decimals = balancerBpm.Channel.SelectedFunctionalItem.Decimals;
                }
                else
                {
                    realTimeInfo.ExtPM_PValueText = "---";
                    realTimeInfo.ExtPM_FilterPValueText = "---";
                }
                // Switch open, close and action values are converted from kPa to the controller
                // unit, each with its own decimal count for the current type and unit.
                realTimeInfo.SwitchOpenValue = ServiceManager.Controller.Board.UnitConvertFromKPa(gasControlBoard.SwitchAction.OpenValue.Value_kPa, pUnit);
                realTimeInfo.SwitchOpenValueDecimals = gasControlBoard.SwitchAction.OpenValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchCloseValue = ServiceManager.Controller.Board.UnitConvertFromKPa(gasControlBoard.SwitchAction.ClosedValue.Value_kPa, pUnit);
                realTimeInfo.SwitchCloseValueDecimals = gasControlBoard.SwitchAction.ClosedValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchingValueType = (int)gasControlBoard.Livedata.SwitchingValueType;
                realTimeInfo.SwitchActionValue = ServiceManager.Controller.Board.UnitConvertFromKPa(gasControlBoard.SwitchAction.ActionValue.Value_kPa, pUnit);
                realTimeInfo.SwitchActionValueDecimals = gasControlBoard.SwitchAction.ActionValue.GetDecimals(pressureType, pUnit);
                realTimeInfo.SwitchStatus = gasControlBoard.SwitchStatus;
            }
            return realTimeInfo;
        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <returns></returns>
        private static NngElectricalInfos GetElectricalInfo()
        {
            // Null is returned when there are no electrical devices, and GetLiveData then leaves
            // AuxiliaryInfo unchanged.
            NngElectricalInfos elecInfo = null;
            // The device list comes from ElectricalManager on every pass.
            var elecs = ElectricalManager.Instance.GetElectricals();
            if (elecs is not null && elecs.Count > 0)
            {
                elecInfo = new NngElectricalInfos();
                ElectricalConfig electricalConfig = UserConfigManager.GetElectricalConfig();
                foreach (var elec in elecs)
                {
                    // Devices reporting NoneSensor are sent the NoneSensor measurement item
                    // command with argument 2 on every pass and are left out of the message.
                    if (elec.Livedata.Category == ElectricalCategory.NoneSensor)
                    {
                        // This is a device command, not only a read, so it is repeated each cycle
                        // for as long as the device stays NoneSensor.
                        elec.Commands.SetMeasurementItem(IXVOTRA.BLL.Electrical.Enums.MeasurementItem.NoneSensor, 2);
                        continue;
                    }
                    NngElectrical electrical = new NngElectrical();
                    electrical.UsbDeviceID = elec.UsbDeviceID ?? string.Empty;
                    electrical.SN = elec.SN ?? string.Empty;
                    // Both 22 mA categories are scaled by 1000 so the value is sent in µA, e.g.
                    // 12.5 mA becomes 12500. All other categories pass through unscaled.
                    if (elec.Livedata.Category == ElectricalCategory.CC22mA || elec.Livedata.Category == ElectricalCategory.CV22mA)  //mA转换为uA
                    {
                        electrical.Value = elec.Livedata.MeasuringValue * 1000;
                    }
                    else
                    {
                        electrical.Value = elec.Livedata.MeasuringValue;
                    }
                    // The AD value uses the same scaling rule as the measured value.
                    if (elec.Livedata.Category == ElectricalCategory.CC22mA || elec.Livedata.Category == ElectricalCategory.CV22mA)  //mA转换为uA
                    {
                        electrical.AdValue = elec.Livedata.ADValue * 1000;
                    }
                    else
                    {
                        electrical.AdValue = elec.Livedata.ADValue;
                    }
                    electrical.CurrentCategory = elec.Livedata.Category;
                    // Every device gets the same four measuring items; only the digit counts come
                    // from ElectricalConfig, and the other range arguments are fixed in code.
                    electrical.MeasureItems = new List<NngElectricalRange>()
                    {
                       new NngElectricalRange( ElectricalCategory.CC22mA,22,0,Obdalio.Core.ElectricUnit.mA,electricalConfig.Digitals_22mA,-22.5,22.5),
                       new NngElectricalRange( ElectricalCategory.CV22mA,22,0,Obdalio.Core.ElectricUnit.mA,electricalConfig.Digitals_22mA,-22.5,22.5),
                       new NngElectricalRange( ElectricalCategory.CV20V,10,0,Obdalio.Core.ElectricUnit.V,electricalConfig.Digitals_10V,-0.5,10.5),
                       new NngElectricalRange( ElectricalCategory.CV1V,1,0,Obdalio.Core.ElectricUnit.V,electricalConfig.Digitals_1V,-0.05,1.05)
                    };

                    // Only devices with a real sensor category reach this point.
                    elecInfo.Electricals.Add(electrical);
                }
            }

            return elecInfo;
        }

        /// <summary>
        /// 获取液压机器相关实时Live数据
        /// </summary>
        /// <returns></returns>
        private static NngLiquidBoardLiveData GetNngLiquidBoardLiveData()
        {
            // Copies the liquid board's live data field by field into the message type, creating
            // each nested block new.
            NngLiquidBoardLiveData nngBoardLiveData = new NngLiquidBoardLiveData();
            IXVOTRA.BLL.Controller.Liquid.Board.LiquidBoardLiveData liquidLiveData = LiquidControlBoard.Instance.Livedata;

            nngBoardLiveData.LiveDataType = liquidLiveData.LiveDataType;
            nngBoardLiveData.CtrlStatus = liquidLiveData.CtrlStatus;
            nngBoardLiveData.CtrlExecutingProgress = liquidLiveData.CtrlExecutingProgress;
            nngBoardLiveData.CtrlModuleIndex = liquidLiveData.CurrentCtrlModuleIndex;
            nngBoardLiveData.ModulesStatus = liquidLiveData.ModulesStatus;
            nngBoardLiveData.CtrlModulePressureRaw = liquidLiveData.CurrentCtrlModulePressureRaw;
            nngBoardLiveData.PressureType = liquidLiveData.CtrllingPressureType;
            nngBoardLiveData.Pressure = liquidLiveData.Pressure;
            nngBoardLiveData.Target = liquidLiveData.Target;
            nngBoardLiveData.PumpSourcePressure = liquidLiveData.PumpSourcePressure;
            nngBoardLiveData.SuperchargeFrontPressure = liquidLiveData.SuperchargeFrontPressure;
            nngBoardLiveData.PistonPosition = liquidLiveData.PistonPosition;
            nngBoardLiveData.IPMH_kPa_InnerPType = liquidLiveData.IPMH_kPa_InnerPType;
            nngBoardLiveData.ExtAPressure = liquidLiveData.ExtAPressure;
            nngBoardLiveData.ExtBPressure = liquidLiveData.ExtBPressure;
            nngBoardLiveData.Atmosphere = liquidLiveData.Atmosphere;
            nngBoardLiveData.AtmReferenceValue = liquidLiveData.AtmReferenceValue;
            nngBoardLiveData.SwitchByte = liquidLiveData.SwitchByte;
            nngBoardLiveData.ExternalVentValveOpendRatio = liquidLiveData.ExternalVentValveOpendRatio;
            // Raw exception bytes are taken as they are; the liquid path does not null-check
            // Exception.
            nngBoardLiveData.ExceptionBytes = liquidLiveData.Exception._exceptionBytes;
            // Calibration raw readings, voltages, temperature, currents and control information
            // follow, each in its own new sub-object.
            nngBoardLiveData.CalibrationData = new NngLiquidCalibrationLiveData();
            nngBoardLiveData.CalibrationData.IPMHRaw_kPa = liquidLiveData.CalibrationData.IPMHRaw_kPa;
            nngBoardLiveData.CalibrationData.IPMLRaw_kPa = liquidLiveData.CalibrationData.IPMLRaw_kPa;
            nngBoardLiveData.CalibrationData.PumpSourcePinRaw = liquidLiveData.CalibrationData.PumpSourcePinRaw;
            nngBoardLiveData.CalibrationData.SuperchargeFrontPctlRaw = liquidLiveData.CalibrationData.SuperchargeFrontPctlRaw;
            nngBoardLiveData.VoltageLiveData = new NngLiquidVoltageLiveData();
            nngBoardLiveData.VoltageLiveData.PowerVoltage = liquidLiveData.VoltageData.PowerVoltage;
            nngBoardLiveData.VoltageLiveData.P24V = liquidLiveData.VoltageData.P24V;
            nngBoardLiveData.VoltageLiveData.P12V = liquidLiveData.VoltageData.P12V;
            nngBoardLiveData.VoltageLiveData.P7V = liquidLiveData.VoltageData.P7V;
            nngBoardLiveData.VoltageLiveData.P5VForCtrlingModule = liquidLiveData.VoltageData.P5VForCtrlingModule;
            nngBoardLiveData.VoltageLiveData.P7VForExtModule = liquidLiveData.VoltageData.P7VForExtModule;
            nngBoardLiveData.VoltageLiveData.P5V = liquidLiveData.VoltageData.P5V;
            nngBoardLiveData.VoltageLiveData.Grating5V = liquidLiveData.VoltageData.Grating5V;
            nngBoardLiveData.TemperatureData = new NngLiquidTemperatureData();
            nngBoardLiveData.TemperatureData.CtrlBoardTemperature = liquidLiveData.TemperatureData.CtrlBoardTemperature;
            nngBoardLiveData.CurrentData = new NngLiquidCurrentData();
            nngBoardLiveData.CurrentData.PumpCurrent = liquidLiveData.CurrentData.PumpCurrent;
            nngBoardLiveData.CurrentData.IsolationValveCurrent = liquidLiveData.CurrentData.IsolationValveCurrent;
            nngBoardLiveData.CurrentData.LinValveCurrent = liquidLiveData.CurrentData.LinValveCurrent;
            nngBoardLiveData.CurrentData.LoutValveCurrent = liquidLiveData.CurrentData.LoutValveCurrent;
            nngBoardLiveData.CurrentData.HinValveCurrent = liquidLiveData.CurrentData.HinValveCurrent;
            nngBoardLiveData.CurrentData.HoutValveCurrent = liquidLiveData.CurrentData.HoutValveCurrent;

            nngBoardLiveData.CtrlInformationData = new NngLiquidCtrlInformationData();
            nngBoardLiveData.CtrlInformationData.ControlPMLPressure = liquidLiveData.CtrlInformationData.ControlPMLPressure;
            nngBoardLiveData.CtrlInformationData.ControlPMHPressure = liquidLiveData.CtrlInformationData.ControlPMHPressure;
            nngBoardLiveData.CtrlInformationData.OpenCloseValves = liquidLiveData.CtrlInformationData.OpenCloseValves;
            nngBoardLiveData.CtrlInformationData.ControlValveVinL = liquidLiveData.CtrlInformationData.ControlValveVinL;
            nngBoardLiveData.CtrlInformationData.ControlValveVoutL = liquidLiveData.CtrlInformationData.ControlValveVoutL;
            nngBoardLiveData.CtrlInformationData.ControlValveVinH = liquidLiveData.CtrlInformationData.ControlValveVinH;
            nngBoardLiveData.CtrlInformationData.ControlValveVoutH = liquidLiveData.CtrlInformationData.ControlValveVoutH;
            nngBoardLiveData.CtrlInformationData.PumpSourceOutput = liquidLiveData.CtrlInformationData.PumpSourceOutput;
            nngBoardLiveData.CtrlInformationData.PistonOutput = liquidLiveData.CtrlInformationData.PistonOutput;
            nngBoardLiveData.CtrlInformationData.PumpSpeed = liquidLiveData.CtrlInformationData.PumpSpeed;
            nngBoardLiveData.CtrlInformationData.PistonSpeed = liquidLiveData.CtrlInformationData.PistonSpeed;

            return nngBoardLiveData;
        }

        /// <summary>
        /// 获取气动机器相关实时Live数据
        /// </summary>
        /// <returns></returns>
        private static NngGasBoardLiveData GetNngGasBoardLiveData()
        {
            // Copies the gas board's live data field by field into the message type; sent only
            // when LiveDataRunningMode is not 0.
            NngGasBoardLiveData nngBoardLiveData = new NngGasBoardLiveData();
            IXVOTRA.BLL.Controller.Gas.Board.GasBoardLiveData gasLiveData = GasControlBoard.Instance.Livedata;

            nngBoardLiveData.LiveDataType = gasLiveData.LiveDataType;
            nngBoardLiveData.CtrlStatus = gasLiveData.CtrlStatus;
            nngBoardLiveData.CtrlExecutingProgress = gasLiveData.CtrlExecutingProgress;
            nngBoardLiveData.CtrlModuleIndex = gasLiveData.CurrentCtrlModuleIndex;
            nngBoardLiveData.ModulesStatus = gasLiveData.ModulesStatus;
            nngBoardLiveData.CtrllingPressureType = gasLiveData.CtrllingPressureType;
            nngBoardLiveData.Target = gasLiveData.Target;
            nngBoardLiveData.Pressure = gasLiveData.Pressure;
            nngBoardLiveData.HighPMPressure_kPa = gasLiveData.HighPMPressure_kPa;
            nngBoardLiveData.LowPMPressure_kPa = gasLiveData.LowPMPressure_kPa;
            nngBoardLiveData.PSupply_kPa = gasLiveData.PSupply_kPa;
            nngBoardLiveData.VSupply_kPa = gasLiveData.VSupply_kPa;
            nngBoardLiveData.ExtPMPressure_kPa = gasLiveData.ExtPMPressure_kPa;
            nngBoardLiveData.BPMPressure_kPa_Abs = gasLiveData.BPMPressure_kPa_Abs;
            nngBoardLiveData.VIn = gasLiveData.VIn;
            nngBoardLiveData.VOut = gasLiveData.VOut;
            nngBoardLiveData.PumpPWM = gasLiveData.PumpPWM;
            nngBoardLiveData.DO1 = gasLiveData.DO1;
            nngBoardLiveData.DO2 = gasLiveData.DO2;
            nngBoardLiveData.SwitchStatusByte = gasLiveData.SwitchStatusByte;
            nngBoardLiveData.SwitchActionValue = gasLiveData.SwitchActionValue;
            nngBoardLiveData.ExtVentValveOpenedRatio = gasLiveData.ExtVentValveOpenedRatio;
            // Null when the gas live data has no Exception object.
            nngBoardLiveData.ExceptionBytes = gasLiveData.Exception?._exceptionBytes;

            // Each nested block is built in a local object and then attached.
            NngGasCalibrationLiveData nngGasCalibrationLiveData = new NngGasCalibrationLiveData();
            nngGasCalibrationLiveData.IPMHRaw_kPa = gasLiveData.CalibrationData.IPMHRaw_kPa;
            nngGasCalibrationLiveData.IPMLRaw_kPa = gasLiveData.CalibrationData.IPMLRaw_kPa;
            nngGasCalibrationLiveData.BPMRaw_kPa = gasLiveData.CalibrationData.BPMRaw_kPa;
            nngGasCalibrationLiveData.PSupplyRaw_kPa = gasLiveData.CalibrationData.PSupplyRaw_kPa;
            nngGasCalibrationLiveData.VSupplyRaw_kPa = gasLiveData.CalibrationData.VSupplyRaw_kPa;
            nngGasCalibrationLiveData.EPMRaw_kPa = gasLiveData.CalibrationData.EPMRaw_kPa;
            nngBoardLiveData.CalibrationLiveData = nngGasCalibrationLiveData;

            NngGasVoltageLiveData nngGasVoltageLiveData = new NngGasVoltageLiveData();
            nngGasVoltageLiveData.VCC_D24V = gasLiveData.VoltageData.VCC_D24V;
            nngGasVoltageLiveData.VCC_D12V = gasLiveData.VoltageData.VCC_D12V;
            nngGasVoltageLiveData.VCC_D12V_ADJ = gasLiveData.VoltageData.VCC_D12V_ADJ;
            nngGasVoltageLiveData.VCC_D7V = gasLiveData.VoltageData.VCC_D7V;
            nngGasVoltageLiveData.VCC_SOURCE_CDP7V = gasLiveData.VoltageData.VCC_SOURCE_CDP7V;
            nngGasVoltageLiveData.VCC_SOURCE_CDP7V1 = gasLiveData.VoltageData.VCC_SOURCE_CDP7V1;
            nngGasVoltageLiveData.VCC_CDP7V = gasLiveData.VoltageData.VCC_CDP7V;
            nngGasVoltageLiveData.VCC_EX_CDP7V = gasLiveData.VoltageData.VCC_EX_CDP7V;
            nngGasVoltageLiveData.VCC_D5V = gasLiveData.VoltageData.VCC_D5V;
            nngGasVoltageLiveData.A_3V3 = gasLiveData.VoltageData.A_3V3;
            nngBoardLiveData.VoltageLiveData = nngGasVoltageLiveData;

            NngGasTemperatureLiveData nngGasTemperatureLiveData = new NngGasTemperatureLiveData();
            nngGasTemperatureLiveData.PumpRPM = gasLiveData.TemperatureData.PumpRPM;
            nngGasTemperatureLiveData.SensorValveTerminalTemperature = gasLiveData.TemperatureData.SensorValveTerminalTemperature;
            nngBoardLiveData.TemperatureLiveData = nngGasTemperatureLiveData;

            NngGasCurrentLiveData nngGasCurrentLiveData = new NngGasCurrentLiveData();
            nngGasCurrentLiveData.PumpBlockingsCurrent = gasLiveData.CurrentData.PumpBlockingsCurrent;
            nngBoardLiveData.CurrentLiveData = nngGasCurrentLiveData;
            return nngBoardLiveData;
        }

        /// <summary>
        /// 获取液压机器 回路参数
        /// </summary>
        /// <returns></returns>
        static NngLiquidCircuitInfo GetLiquidCircuitInfo()
        {
            // Circuit pressures are sent twice, once raw in kPa and once converted to the
            // controller's current unit; valve, pump and piston values are copied unconverted.
            NngLiquidCircuitInfo loopInfo = new NngLiquidCircuitInfo();
            IXVOTRA.BLL.Controller.Liquid.Board.LiquidBoardLiveData liveData = LiquidControlBoard.Instance.Livedata;

            // PML and PMH come from the control information block, not from the module channels.
            loopInfo.PML_KPa = liveData.CtrlInformationData.ControlPMLPressure;
            loopInfo.PML = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.CtrlInformationData.ControlPMLPressure, ServiceManager.Controller.PressureUnit);
            loopInfo.PMH_KPa = liveData.CtrlInformationData.ControlPMHPressure;
            loopInfo.PMH = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.CtrlInformationData.ControlPMHPressure, ServiceManager.Controller.PressureUnit);
            loopInfo.Pin_KPa = liveData.PumpSourcePressure;
            loopInfo.Pin = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.PumpSourcePressure, ServiceManager.Controller.PressureUnit);
            loopInfo.Pctl_KPa = liveData.SuperchargeFrontPressure;
            loopInfo.Pctl = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.SuperchargeFrontPressure, ServiceManager.Controller.PressureUnit);
            loopInfo.VinL = liveData.CtrlInformationData.ControlValveVinL;
            loopInfo.VoutL = liveData.CtrlInformationData.ControlValveVoutL;
            loopInfo.VinH = liveData.CtrlInformationData.ControlValveVinH;
            loopInfo.VoutH = liveData.CtrlInformationData.ControlValveVoutH;
            loopInfo.OpenCloseValves = liveData.CtrlInformationData.OpenCloseValves;
            loopInfo.PumpOut = liveData.CtrlInformationData.PumpSourceOutput;
            loopInfo.PumpRpm = liveData.CtrlInformationData.PumpSpeed;
            loopInfo.PumpCurrent = liveData.CurrentData.PumpCurrent;
            loopInfo.PistonOut = liveData.CtrlInformationData.PistonOutput;
            loopInfo.PistonPos = liveData.PistonPosition;
            loopInfo.PistonRpm = liveData.CtrlInformationData.PistonSpeed;
            return loopInfo;
        }

        /// <summary>
        /// 获取气动自身控制响应状态
        /// </summary>
        /// <returns></returns>
        static NngGasControlInfo GetGasControlInfo()
        {
            // Supply pressures are converted to the controller unit; pump, valve and vent values
            // are sent as the board reports them.
            NngGasControlInfo gasControlInfo = new NngGasControlInfo();
            IXVOTRA.BLL.Controller.Gas.Board.GasBoardLiveData liveData = GasControlBoard.Instance.Livedata;

            gasControlInfo.IsPumpAssemblySupport = GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
            gasControlInfo.S1 = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.PSupply_kPa, ServiceManager.Controller.PressureUnit);
            gasControlInfo.S2 = ServiceManager.Controller.Board.UnitConvertFromKPa(liveData.VSupply_kPa, ServiceManager.Controller.PressureUnit);
            gasControlInfo.VIn = liveData.VIn;
            gasControlInfo.VOut = liveData.VOut;
            gasControlInfo.Pump = liveData.PumpPWM;
            gasControlInfo.VVent = liveData.VVentState;
            gasControlInfo.V1 = liveData.V1State;
            gasControlInfo.V2 = liveData.V2State;
            gasControlInfo.V3 = liveData.V3State;
            gasControlInfo.V4 = liveData.V4State;
            gasControlInfo.V5 = liveData.V5State;
            gasControlInfo.V6 = liveData.V6State;
            gasControlInfo.IV = liveData.IVState;
            gasControlInfo.VExtVent = liveData.ExtVentValveOpenedRatio;

            return gasControlInfo;
        }

        /// <summary>
        /// Finds which board module the item's channel belongs to by reference equality with the
        /// board's module properties.
        /// </summary>
        private static BoardPMType GetBoardPMTypeByFunctionItem(PressureFunctionalItem item)
        {
            // (BoardPMType)(-1) is the result when the item has no channel or module, or when no
            // known module matches.
            if (item.Channel == null || item.Channel.Module == null)
                return (BoardPMType)(-1);
            else if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // On liquid boards the IPMH module is reported as IPMA2; the external module
                // matches only while it is online.
                if (item.Channel.Module == LiquidControlBoard.Instance.IPMH) return BoardPMType.IPMA2;
                else if (item.Channel.Module == LiquidControlBoard.Instance.ATMRefModule) return BoardPMType.BPM;
                else if (LiquidControlBoard.Instance.IsExternalModuleOnline && item.Channel.Module == LiquidControlBoard.Instance.ExternalModules[0]) return BoardPMType.EPM;
                else return (BoardPMType)(-1);
            }
            else
            {
                // Gas boards separate IPMH (IPMA2), IPML (IPMA1), outer BPM (BPM) and inner BPM
                // (IPM); the external module matches only while it is online.
                if (item.Channel.Module == GasControlBoard.Instance.IPMH) return BoardPMType.IPMA2;
                else if (item.Channel.Module == GasControlBoard.Instance.IPML) return BoardPMType.IPMA1;
                else if (item.Channel.Module == GasControlBoard.Instance.OuterBPM) return BoardPMType.BPM;
                else if (item.Channel.Module == GasControlBoard.Instance.InnerBPM) return BoardPMType.IPM;
                else if (GasControlBoard.Instance.IsExternalModuleOnline && item.Channel.Module == GasControlBoard.Instance.ExternalModules[0]) return BoardPMType.EPM;
                else return (BoardPMType)(-1);
            }
        }

        /// <summary>
        /// 获取重要用户关心的报警
        /// </summary>
        /// <param name="personalConfig"></param>
        /// <returns></returns>
        private static NngDiagnosisCollections GetImportanceUsersDiagnosis(PersonalizationConfig personalConfig)
        {
            // Reports active exceptions of level 4 or higher whose code is in the manufacturer's
            // important list. It also keeps ServiceManager.ExceptionDictionary in step, so that
            // codes ignored through the menu can be released once they clear.
            NngDiagnosisCollections nngDataCollection = new NngDiagnosisCollections();
            ProductFeatureConfig config = MfrConfigManager.GetProductFeatureConfig();
            nngDataCollection.WarningWindowStrategy = personalConfig.WarningWindowStrategy;
            nngDataCollection.DelayCloseWarningSecond = personalConfig.DelayCloseWarningSecond;

            // Fresh list: exception level at least 4, log level Active, and key in
            // ImportanceUsersDiagnosis.
            var exceptionList = LiveDiagnosis.ExceptionMgr.ExceptionDictionary.Where(o => (int)o.Value.ExceptionLevel >= 4 && o.Value.Loglevel == ExceptionLogLevel.Active && config.ImportanceUsersDiagnosis.Contains(o.Key)).ToList();
            foreach (var item in exceptionList)
            {
                // Each fresh entry overwrites the cache under the same key.
                ServiceManager.ExceptionDictionary[item.Key] = item.Value;
            }
            // Stale entries are important codes still in the cache but no longer in the fresh
            // list.
            var staleExceptions = ServiceManager.ExceptionDictionary.Where(o => config.ImportanceUsersDiagnosis.Contains(o.Key) && !exceptionList.Exists(t => o.Key == t.Key)).ToList();
            //清理菜单操作造成的不活跃的报警
            foreach (var item in staleExceptions)
            {
                // A stale code is dropped from both the cache and the ignore set only if it was
                // being ignored; other stale codes stay in the cache, but this method does not
                // report them because it reports only from the fresh list.
                if (ServiceManager.IgnoreDiagnosisCode.Contains(item.Key))
                {
                    ServiceManager.ExceptionDictionary.Remove(item.Key);
                    ServiceManager.IgnoreDiagnosisCode.Remove(item.Key);
                }
            }
            //根据菜单操作过滤报警
            foreach (var diagnosisItem in exceptionList)
            {
                // Reporting walks the fresh list, so only currently active important codes can
                // appear.
                if (diagnosisItem.Value is not null && config.ImportanceUsersDiagnosis.Contains(diagnosisItem.Value.ErrorCode))
                {
                    //菜单操作故障过滤
                    if (ServiceManager.IgnoreDiagnosisCode.Contains(diagnosisItem.Value.ErrorCode))
                    {
                        // A code the user has ignored from the menu is left out while it stays
                        // active.
                        continue;
                    }

                    // Each reported entry carries the code, parameters (empty list when null),
                    // level, time and special flag, and is marked as an NNG trigger.
                    if (config.ImportanceUsersDiagnosis.Contains(diagnosisItem.Value.ErrorCode))
                    {
                        // One diagnosis entry per active, not ignored, important code.
                        nngDataCollection.DiagnosisList.Add(new NngDiagnosis
                        {
                            ExceptionCode = diagnosisItem.Value.ErrorCode,
                            ExceptionParams = diagnosisItem.Value.Params is null ? new List<string>() : diagnosisItem.Value.Params.ToList(),
                            ExceptionTriggerType = Common.Enum.TriggerType.NNGTrigger,
                            Level = (int)diagnosisItem.Value.ExceptionLevel,
                            ExceptionDateTime = diagnosisItem.Value.ExceptionDateTime,//这个参数留作保留，目前后面不考虑做历史报警
                            ExceptionSpecialFlag = diagnosisItem.Value.SpecialFlag,
                        });
                    }
                }
            }

            return nngDataCollection;
        }

        /// <summary>
        /// 获取非报警信息
        /// </summary>
        /// <param name="personalConfig"></param>
        /// <returns></returns>
        private static NngDiagnosisCollections GetCommonUserDiagnosis(PersonalizationConfig personalConfig)
        {
            // Complement of the important list: active exceptions of level 4 or higher whose code
            // is not in the important list, with the same cache and ignore handling.
            NngDiagnosisCollections nngDataCollection = new NngDiagnosisCollections();
            ProductFeatureConfig config = MfrConfigManager.GetProductFeatureConfig();
            nngDataCollection.WarningWindowStrategy = personalConfig.WarningWindowStrategy;
            nngDataCollection.DelayCloseWarningSecond = personalConfig.DelayCloseWarningSecond;

            // Fresh list: exception level at least 4, log level Active, and key not in
            // ImportanceUsersDiagnosis.
            var exceptionList = LiveDiagnosis.ExceptionMgr.ExceptionDictionary.Where(o => (int)o.Value.ExceptionLevel >= 4 && o.Value.Loglevel == ExceptionLogLevel.Active && !config.ImportanceUsersDiagnosis.Contains(o.Key)).ToList();
            foreach (var item in exceptionList)
            {
                // Each fresh entry overwrites the cache under the same key.
                ServiceManager.ExceptionDictionary[item.Key] = item.Value;

            }
            // Stale entries are non-important codes still in the cache but no longer in the fresh
            // list.
            var staleExceptions = ServiceManager.ExceptionDictionary.Where(o => !config.ImportanceUsersDiagnosis.Contains(o.Key) && !exceptionList.Exists(t => o.Key == t.Key)).ToList();
            //清理菜单操作造成的不活跃的报警
            foreach (var item in staleExceptions)
            {
                // As in the important list, a stale code is released only if it is in the ignore
                // set.
                if (ServiceManager.IgnoreDiagnosisCode.Contains(item.Key))
                {
                    // Code 209 stays cached and ignored while the liquid board reports accumulator
                    // working pressure too low.
                    if (item.Key == 209 && LiquidControlBoard.Instance.Accumulator_Working_PressureIsTooLow)
                        continue;
                    // Removing from both collections lets the code show again if it becomes active
                    // later.
                    ServiceManager.ExceptionDictionary.Remove(item.Key);
                    ServiceManager.IgnoreDiagnosisCode.Remove(item.Key);
                }

            }
            //根据菜单操作过滤报警
            foreach (var diagnosisItem in ServiceManager.ExceptionDictionary)
            {
                // Unlike the important list, reporting walks the whole cache, so a non-important
                // code that is no longer active but was not ignored is still published.
                if (diagnosisItem.Value is not null)
                {
                    //菜单操作故障重要级别过滤
                    if (config.ImportanceUsersDiagnosis.Contains(diagnosisItem.Value.ErrorCode))
                    {
                        // Important codes in the cache belong to the other list and are skipped
                        // here.
                        continue;
                    }
                    //菜单操作故障过滤
                    if (ServiceManager.IgnoreDiagnosisCode.Contains(diagnosisItem.Value.ErrorCode))
                    {
                        // Codes the user has ignored are skipped.
                        continue;
                    }

                    // Entry built the same way as in the important list, from the cached
                    // exception's values.
                    nngDataCollection.DiagnosisList.Add(new NngDiagnosis
                    {
                        ExceptionCode = diagnosisItem.Value.ErrorCode,
                        ExceptionParams = diagnosisItem.Value.Params is null ? new List<string>() : diagnosisItem.Value.Params.ToList(),
                        ExceptionTriggerType = Common.Enum.TriggerType.NNGTrigger,
                        Level = (int)diagnosisItem.Value.ExceptionLevel,
                        ExceptionDateTime = diagnosisItem.Value.ExceptionDateTime,//这个参数留作保留，目前后面不考虑做历史报警
                        ExceptionSpecialFlag = diagnosisItem.Value.SpecialFlag,
                    });
                }
            }

            return nngDataCollection;
        }
        #endregion
    }
}
