/*
 * Drives a gas pressure controller board through a shared comm client and keeps the application's
 * view of its pressure modules in step with the board. A lazily created singleton builds every
 * module at a fixed proxy address. Initialize connects, reads a full live-data frame and brings up
 * the modules reported online. StartDaemon then starts two threads. The communicating thread polls
 * frames into _InternalLiveData and signals _RunningWaitEvent; the running thread filters each
 * frame, publishes it through Livedata, tracks module online changes and updates pressures,
 * stability and events. Module-change venting, auto-tune and pump exhaust run as cancellable
 * control tasks that send board commands and poll Livedata.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Dictionary;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.OperationDataModel;
using IXVOTRA.Common.OperationDataModel.Gas;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.OperatingData;
using IXVOTRA.Platform;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Obdalio.Business;
using Obdalio.Business.Methods;
using Obdalio.Business.Pressure;
using ProcessFunctions = Obdalio.Business.ProcessFunctions;
using Obdalio.Business.PressureModule;
using Obdalio.Business.PressureModule.Commands;
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Protocols.Ascii;
using static Obdalio.Business.Pressure.PressureHelper;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Gas Board
    /// </summary>
    public class GasControlBoard : ControlBoard
    {

        /// <summary>
        /// Function code shared by every proxy dispatcher built in this class, so all module
        /// traffic goes through the board with the same code and differs only by the proxy address
        /// given with it.
        /// </summary>
        protected static ushort InnerPressureModuleProxyFunCode = 100;

        /// <summary>
        /// Built on first access to Commands, bound to the shared CommClient with address 1;
        /// CommClient must already be assigned when Commands or Instance is first touched.
        /// </summary>
        private static System.Lazy<GasControlCommands> _LazyCommands =
            new System.Lazy<GasControlCommands>(() => new GasControlCommands(CommClient, 1));

        public static GasControlCommands Commands { get => _LazyCommands.Value; }

        /// <summary>
        /// Single instance; the constructor is private and Lazy&lt;T&gt; in its default mode runs
        /// it at most once, even when several threads reach Instance together.
        /// </summary>
        private static readonly System.Lazy<GasControlBoard> _Instance =
            new System.Lazy<GasControlBoard>(() => new GasControlBoard());

        public static GasControlBoard Instance { get => _Instance.Value; }

        /// <summary>
        /// Returns the same static Commands object, so base-class operations and this class send
        /// through one command channel.
        /// </summary>
        public override IControlCommands ControlCommands
        {
            get
            {
                return GasControlBoard.Commands;
            }
        }

        public override ControlBoardFeature Feature => GasFeature;
        /// <summary>
        /// Replaced as a whole by SetFeature; Feature hands the base class this same object.
        /// </summary>
        public GasControlBoardFeature GasFeature { get; private set; } = new GasControlBoardFeature();

        /// <summary>
        /// False for this board; it is passed as the liquid flag to TargetParams.ResetToVent in the
        /// module-change vent task.
        /// </summary>
        public override bool IsLiquidControl => false;

        public override ILiveData BoardLiveData => Livedata;

        /// <summary>
        /// Follows the type the board last reported in live data, while
        /// PressureTypeFromControlSettingParams follows the settings last accepted by
        /// SetControlSettingParameters; the two can differ until the board reports the new type.
        /// </summary>
        public override PressureType PressureType => Livedata.CtrllingPressureType;

        public override PressureType PressureTypeFromControlSettingParams => ControlSettingParams.PressureType;

        public override bool IsPositiveSupplyPressureOverRange
        {
            get
            {
                return (PositiveSupplyPM.Channel.SelectedPressureFunctionalItem as BaseFunctionalItem).IsOverRange;
            }
        }

        public override bool IsVaccumSupplyPressureOverRange
        {
            get
            {
                return (VaccumSupplyPM.Channel.SelectedPressureFunctionalItem as BaseFunctionalItem).IsOverRange;
            }
        }

        /// <summary>
        /// Guards SetControllingModuleRange. It is taken with WaitOne(0), so a second call that
        /// overlaps returns false at once instead of waiting. A Mutex belongs to the thread that
        /// took it, and the method releases it on that same thread before returning.
        /// </summary>
        System.Threading.Mutex _ControllingModuleChangeMutex = new System.Threading.Mutex();

        /// <summary>
        /// Functional item waiting for a module switch the board has been asked to make.
        /// InternalSetCurrentControllingModule applies it once the board reports the new module
        /// index. Every failure path sets it back to null so a later index report does not pick it
        /// up.
        /// </summary>
        PressureFunctionalItem _ChangeToThePressureFunctionalItem = null;

        public IReadOnlyList<TelveriaPressureModule> SupplyModules => _SupplyModules;
        /// <summary>
        /// Index 0 holds the positive supply and index 1 the vacuum supply, in the order the
        /// constructor adds them; PositiveSupplyPM and VaccumSupplyPM depend on that order.
        /// </summary>
        List<TelveriaPressureModule> _SupplyModules = new List<TelveriaPressureModule>();

        /// <summary>
        /// Frame the rest of the application sees. It changes through the Livedata setter, or
        /// through the ref passed to OnControlModuleOnlineStatusChanging.
        /// </summary>
        GasBoardLiveData _Livedata = new GasBoardLiveData();

        /// <summary>
        /// Latest raw frame from the communicating thread, handed to the running thread by
        /// _RunningWaitEvent; unset until the first successful poll.
        /// </summary>
        GasBoardLiveData _InternalLiveData;

        GasBoardLiveDiagnosis _BoardLiveDiagnosis = new GasBoardLiveDiagnosis();

        /// <summary>
        /// Barometric modules; the constructor gives them proxy addresses 0x85 and 0x86.
        /// ATMRefModule and UpdateAtmosphere prefer the outer one whenever it is online.
        /// </summary>
        TelveriaPressureModule _OuterBPM = new TelveriaPressureModule("ATM", false, new PressureModuleOption(AutoRangeType.Disabled));
        TelveriaPressureModule _InnerBPM = new TelveriaPressureModule("BMP", true, new PressureModuleOption(AutoRangeType.Disabled));
        GasControlSettingParameters _ControlSettingParams = new GasControlSettingParameters();

        /// <summary>
        /// Target period of one poll cycle; OnCommunicating subtracts the time the poll itself took
        /// before waiting.
        /// </summary>
        int _CommunicationIntervalMilliseconds = 100;

        /// <summary>
        /// Manual-reset gate for the communicating thread. While it is reset the thread blocks
        /// after each cycle; it starts reset and StartDaemon opens it.
        /// </summary>
        System.Threading.ManualResetEvent _SuspendEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Auto-reset event used as an interruptible sleep between polls, so StopDaemon can end the
        /// wait early.
        /// </summary>
        System.Threading.AutoResetEvent _CommunicatingIntervalEvent = new System.Threading.AutoResetEvent(false);
        System.Threading.Thread _CommunicatingThread = null;
        bool _IsExitCommunicatingThreadFlag = false;
        /// <summary>
        /// Auto-reset, set after each successful poll. Several sets before the running thread wakes
        /// collapse into one wake, so that thread handles only the newest frame.
        /// </summary>
        System.Threading.AutoResetEvent _RunningWaitEvent = new System.Threading.AutoResetEvent(false);
        System.Threading.Thread _RunningThread = null;
        bool _IsExitRunningThreadFlag = false;
        bool _IsHPMAndLPMRangeMismatch = false;
        bool _IsOverAutoTunningURV = false;

        /// <summary>
        /// Fraction of a module's span used as the filter's maximum delta; for a 200 kPa span it
        /// gives 200 × 0.0005 = 0.1 kPa.
        /// </summary>
        double pmFilterPerFS = 0.0005;

        /// <summary>
        /// Builds every module with its proxy address: IPMH 0x81, IPML 0x82, EPM 0x83, outer
        /// barometric 0x85, inner 0x86, positive supply 0x87, vacuum supply 0x88. The Add order
        /// fixes the indices that IPMH, IPML, EPM and the supply getters read, and the board's
        /// module index is the address minus 0x81.
        /// </summary>
        private GasControlBoard()
        {
            #region Initilize Modules
            //Create Pressuremodule
            var ipmhImpl = new TelveriaPressureModule("IPMH", true, new PressureModuleOption(AutoRangeType.Disabled));
            // Comm params are set before the commands object is built because the commands take
            // pm.PMCommParams as it stands at that moment.
            ipmhImpl.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x81, true));
            ipmhImpl.SetCommands(new TelveriaPressureModuleCommands(ipmhImpl.Feature, ipmhImpl.PMCommParams));
            _InternalModules.Add(ipmhImpl);
            var ipmlImpl = new TelveriaPressureModule("IPML", true, new PressureModuleOption(AutoRangeType.Disabled));
            ipmlImpl.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x82, true));
            ipmlImpl.SetCommands(new TelveriaPressureModuleCommands(ipmlImpl.Feature, ipmlImpl.PMCommParams));
            _InternalModules.Add(ipmlImpl);
            var epmSensor = new TelveriaPressureModule("EPM", false, new PressureModuleOption(AutoRangeType.Disabled));
            epmSensor.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x83, true));
            epmSensor.SetCommands(new TelveriaPressureModuleCommands(epmSensor.Feature, epmSensor.PMCommParams));
            _ExternalModules.Add(epmSensor);
            var positiveSupply = new TelveriaPressureModule("PSPM", true, new PressureModuleOption(AutoRangeType.Disabled));
            positiveSupply.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x87, true));
            positiveSupply.SetCommands(new TelveriaPressureModuleCommands(positiveSupply.Feature, positiveSupply.PMCommParams));
            _SupplyModules.Add(positiveSupply);
            var vaccumSupply = new TelveriaPressureModule("VSPM", true, new PressureModuleOption(AutoRangeType.Disabled));
            vaccumSupply.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x88, true));
            vaccumSupply.SetCommands(new TelveriaPressureModuleCommands(vaccumSupply.Feature, vaccumSupply.PMCommParams));
            _SupplyModules.Add(vaccumSupply);

            _OuterBPM.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x85, true));
            _OuterBPM.SetCommands(new TelveriaPressureModuleCommands(_OuterBPM.Feature, _OuterBPM.PMCommParams));
            _InnerBPM.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), 0x86, true));
            _InnerBPM.SetCommands(new TelveriaPressureModuleCommands(_InnerBPM.Feature, _InnerBPM.PMCommParams));

            // Modules added here are the ones the running thread walks to feed or clear
            // statistical samples on each frame.
            _TelveriaPressureModules.Add(ipmhImpl);
            _TelveriaPressureModules.Add(ipmlImpl);
            _TelveriaPressureModules.Add(epmSensor);
            _TelveriaPressureModules.Add(positiveSupply);
            _TelveriaPressureModules.Add(_OuterBPM);
            _TelveriaPressureModules.Add(_InnerBPM);
            #endregion

            InitializePMFilterDic();
        }

        /// <summary>
        /// Connects only when the client is closed and then reads a full frame. Modules are brought
        /// up only if that read succeeds. ConnectionStatus becomes Initialized only on overall
        /// success; a failed connect or a failed read returns false and leaves the status as it
        /// was.
        /// </summary>
        public override bool Initialize()
        {
            bool result = true;
            if (!ControlBoard.CommClient.IsOpen)
                result = ControlBoard.CommClient.Connect();
            if (result)
            {
                base.GetSerialNumber(out string serialNumber);
                // The second argument tells the board whether controlling or venting is currently
                // stable, as the poll loop does.
                if (Commands.GetLiveData(GasBoardLiveDataType.All, IsControllingStabled || IsVentingStabled, out var liveData))
                {
                    // Goes through the setter, so the base status, target and progress copies are
                    // refreshed together with the frame.
                    Livedata = liveData;
                    bool hasOnlineModule = InitializeInternalModules();
                    InitializeATMModule();
                    // A controlling module is chosen only when at least one internal module
                    // reached online; auto mode is taken from the current RangeSelectionMode and
                    // the index from the frame just read.
                    if (hasOnlineModule)
                        InternalSetCurrentControllingModule(RangeSelectionMode == RangeSelectionMode.Auto, Livedata.CurrentCtrlModuleIndex);
                    result = true;
                }
                else
                    result = false;
            }
            if (result)
                ConnectionStatus = BoardConnectionStatus.Initialized;
            return result;
        }

        /// <summary>
        /// Stops both threads and the control-task daemon first, so the running thread cannot bring
        /// modules back online. Then it marks every internal and external module offline and
        /// empties the controllable list. It always returns true.
        /// </summary>
        public override bool UnInitialize()
        {
            StopDaemon();
            if (_InternalModules?.Count > 0)
            {
                foreach (var pm in InternalModules)
                    pm?.SetModuleStatus(ModuleStatus.Offline);
            }
            if (_ExternalModules?.Count > 0)
            {
                foreach (var pm in ExternalModules)
                    pm?.SetModuleStatus(ModuleStatus.Offline);
            }
            _ControllableModules.Clear();
            return true;
        }

        /// <summary>
        /// Resets ConnectionStatus to None along with the new feature, so the board counts as
        /// uninitialized until Initialize succeeds again.
        /// </summary>
        public override void SetFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
        {
            ConnectionStatus = BoardConnectionStatus.None;
            GasFeature = new GasControlBoardFeature(firmwareVersion, hardwareVersion);
        }

        /// <summary>
        /// Rejected at once when a control task is running, when the item's module is missing or
        /// offline, or when another call holds the mutex. Otherwise it either assigns the item
        /// directly, asks the board to switch modules, or starts a vent task that brings the
        /// pressure into the new range first.
        /// </summary>
        public override bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings)
        {
            if (IsControlTaskRunning || !(pFuncItem?.Channel?.Module?.IsOnline ?? false))
                return false;
            if (!_ControllingModuleChangeMutex.WaitOne(0))
                return false;

            bool result = false;
            // The switch path runs in manual mode when the item differs from the controlling
            // module's selected item, or when the controlling module is offline and the item
            // belongs to another module. Every other case, such as auto mode on the same module,
            // just assigns the item.
            if (!(isAuto || pFuncItem == ControllingModule.Channel.SelectedPressureFunctionalItem) ||
                !ControllingModule.IsOnline && pFuncItem.Channel.Module != ControllingModule)
            {
                // Only items whose module is this pressure-module type go further; for any other
                // module result stays false.
                if (pFuncItem.Channel.Module is TelveriaPressureModule pm)
                {
                    _ChangeToThePressureFunctionalItem = pFuncItem;
                    bool isInRange = false;
                    // Builds the acceptance window. LRV and URV in kPa are widened by 5% of their
                    // magnitude, so -100..700 becomes -105..735. The window is then shifted by the
                    // barometric reading when the item's type differs from the board's type. For
                    // example, an absolute 0..200 item on a gauge board with BPM 101 kPa gives
                    // 0..210, then -101..109.
                    double lrv_kPa = UnitConvertToKPa(pFuncItem.InnerRange.LRV, pFuncItem.InnerRange.PUnit);
                    double urv_kPa = UnitConvertToKPa(pFuncItem.InnerRange.URV, pFuncItem.InnerRange.PUnit);
                    lrv_kPa -= Math.Abs(lrv_kPa) * 0.05;
                    urv_kPa += Math.Abs(urv_kPa) * 0.05;
                    double limit_lrv_kPa = lrv_kPa;
                    double limit_urv_kPa = urv_kPa;
                    if (pFuncItem.InnerRange.PType == PressureType.Absolute && Livedata.CtrllingPressureType != PressureType.Absolute)
                    {
                        limit_lrv_kPa -= Livedata.BPMPressure_kPa_Abs;
                        limit_urv_kPa -= Livedata.BPMPressure_kPa_Abs;
                    }
                    else if (pFuncItem.InnerRange.PType != PressureType.Absolute && Livedata.CtrllingPressureType == PressureType.Absolute)
                    {
                        limit_lrv_kPa += Livedata.BPMPressure_kPa_Abs;
                        limit_urv_kPa += Livedata.BPMPressure_kPa_Abs;
                    }
                    if (Livedata.Pressure >= limit_lrv_kPa && Livedata.Pressure <= limit_urv_kPa)
                        isInRange = true;

                    if (isInRange)
                    {
                        // In range: for another module the board is asked to switch, with index =
                        // address − 0x81 (0x81 gives 0, 0x83 gives 2), and the pending item waits
                        // for the board to report the new index; for the same module the item is
                        // applied at once.
                        if (pm != ControllingModule)
                        {
                            if (Commands.SetControlPressureModule(isAuto, (byte)(pm.PMCommParams.Address - 0x81)))
                                result = true;
                            else
                                _ChangeToThePressureFunctionalItem = null;
                        }
                        else
                        {
                            ControllingFunctionItem = pFuncItem;
                            _ChangeToThePressureFunctionalItem = null;
                        }
                    }
                    else
                    {
                        //Vent into the range of the new module before switching
                        var ventTask = StartNewControlTask((ctrlTaskData) =>
                        {
                            SetControlRunningStatus(ControllerRunningStatus.Venting, 0);
                            XResult invokeResult = XResult.Abort;
                            if (Commands.SetToVentMode(0f, 0f))
                            {
                                SetControlRunningStatus(ControllerRunningStatus.Venting, 10);
                                bool isAborted = false;
                                bool isTimeout = false;
                                int waitCount = 0;
                                var cts = ctrlTaskData.CancellationTokenSource;
                                int waitIntervalMilliseconds = 200;
                                int timeoutSeconds = 60;
                                // 60 × 1000 / 200 = 300 polls of 200 ms, about a minute plus
                                // command time. The loop ends when the pressure enters the window,
                                // when the count passes 300, when cancellation is requested, or
                                // when the task's wait event is signalled, which counts as an
                                // abort.
                                int maxWaitCount = timeoutSeconds * 1000 / waitIntervalMilliseconds;
                                while (!cts.IsCancellationRequested)
                                {
                                    if (waitCount++ > maxWaitCount)
                                    {
                                        isTimeout = true;
                                        invokeResult = XResult.Failed_By_ControlModuleChange_Vent;
                                        break;
                                    }
                                    // The window is rebuilt on every pass from the widened bounds
                                    // captured earlier, because the board's pressure type and the
                                    // barometric reading can change while venting.
                                    limit_lrv_kPa = lrv_kPa;
                                    limit_urv_kPa = urv_kPa;
                                    if (pFuncItem.InnerRange.PType == PressureType.Absolute && Livedata.CtrllingPressureType != PressureType.Absolute)
                                    {
                                        limit_lrv_kPa -= Livedata.BPMPressure_kPa_Abs;
                                        limit_urv_kPa -= Livedata.BPMPressure_kPa_Abs;
                                    }
                                    else if (pFuncItem.InnerRange.PType != PressureType.Absolute && Livedata.CtrllingPressureType == PressureType.Absolute)
                                    {
                                        limit_lrv_kPa += Livedata.BPMPressure_kPa_Abs;
                                        limit_urv_kPa += Livedata.BPMPressure_kPa_Abs;
                                    }
                                    if (Livedata.Pressure >= limit_lrv_kPa && Livedata.Pressure <= limit_urv_kPa)
                                    {
                                        SetControlRunningStatus(ControllerRunningStatus.Venting, 70);
                                        break;
                                    }
                                    if (ctrlTaskData.WaitEvent.WaitOne(waitIntervalMilliseconds))
                                    {
                                        isAborted = true;
                                        break;
                                    }
                                    // Progress scales with the poll count; after 150 polls it is
                                    // 10 + 150 × 60 / 300 = 40.
                                    SetControlRunningStatus(ControllerRunningStatus.Venting, 10 + waitCount * 60 / maxWaitCount);
                                }
                                // After entering the window it waits one more second, during which
                                // a signal aborts. It then either sends the switch and resets the
                                // target to vent, or applies the item directly when the module is
                                // unchanged. A further wait of up to one second follows, and its
                                // outcome is not checked.
                                if (!isAborted && !isTimeout)
                                {
                                    if (!ctrlTaskData.WaitEvent.WaitOne(1000))
                                    {
                                        if (pm != ControllingModule)
                                        {
                                            SetControlRunningStatus(ControllerRunningStatus.Venting, 90);
                                            if (Commands.SetControlPressureModule(isAuto, (byte)(pm.PMCommParams.Address - 0x81)))
                                            {
                                                TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
                                                invokeResult = XResult.Success;
                                            }
                                        }
                                        else
                                        {
                                            TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
                                            ControllingFunctionItem = pFuncItem;
                                            _ChangeToThePressureFunctionalItem = null;
                                            invokeResult = XResult.Success;
                                        }
                                        ctrlTaskData.WaitEvent.WaitOne(1000);
                                    }
                                    else
                                        isAborted = true;
                                }
                                // Unless aborted through the wait event, the board goes back to
                                // measure mode, timeouts included.
                                if (!isAborted)
                                    ControlCommands.SetToMeasure(true);
                            }
                            else
                            {
                                invokeResult = XResult.Failed_By_ControlModuleChange_Vent;
                            }
                            // Any result other than success clears the pending item and reports
                            // progress 105, so a later module-index report does not apply it.
                            if (XResult.IsSuccess(invokeResult))
                                SetControlRunningStatus(ControllerRunningStatus.Venting, 100);
                            else
                            {
                                _ChangeToThePressureFunctionalItem = null;
                                SetControlRunningStatus(ControllerRunningStatus.Venting, 105);
                            }
                            return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                        });
                        // True here only means the vent task was started, not that the switch
                        // happened; when no task could start, the pending item is cleared.
                        if (ventTask != null)
                            result = true;
                        else
                            _ChangeToThePressureFunctionalItem = null;
                    }
                }
            }
            else
            {
                // Auto mode on the same item, or any case that needs no switch: the item is
                // applied directly and the call succeeds.
                ControllingFunctionItem = pFuncItem;
                result = true;
            }
            // Reached on every path after the mutex was taken, so the method releases it before
            // returning.
            _ControllingModuleChangeMutex.ReleaseMutex();
            return result;
        }

        /// <summary>
        /// Runs auto-tune as a control task and returns true once the task has started. On hardware
        /// with an electronic pressure regulator it first switches to measure, zeroes the positive
        /// supply and builds supply pressure. If the positive supply or IPMH is offline, or the
        /// supply never builds, the task ends with progress 111 and Failed_By_Execute. Hardware
        /// without a regulator goes straight to the board's auto-tune.
        /// </summary>
        public bool SetAutoTune(CalibrationRole role)
        {
            bool result = false;
            var autoTuneTask = StartNewControlTask((ctrlTaskData) =>
            {
                SetControlRunningStatus(ControllerRunningStatus.AutoTuning, 0);
                bool isAborted = false;
                bool isSupplyReady = false;
                XResult invokeResult;
                if (GasFeature.HardwareInfo.HasElecPressureRugulator)
                {
                    ControlCommands.SetToMeasure(true);
                    if (ctrlTaskData.WaitEvent.WaitOne(500))
                        isAborted = true;
                    if (!isAborted && PositiveSupplyPM.IsOnline)
                    {
                        //Zero the positive supply module
                        byte states = ConvetValveStates(false, false, true, false, false, false, false, false);
                        Commands.SetToManualControlMode(0f, 0f, 0f, states);
                        // Zero tolerance is 0.5% of the supply span in kPa; a 1000 kPa span allows
                        // ±5 kPa.
                        double zeroLimit_kPa = UnitConvertToKPa(PositiveSupplyPM.Channel.Range.Span, PositiveSupplyPM.Channel.Range.Unit as PressureUnit) * 0.005;
                        long zeroBeginTick = Environment.TickCount64;
                        // Checks once a second for up to 60 s. The reading is first made gauge by
                        // subtracting the barometric value when the board works in absolute. It
                        // must stay inside the tolerance on two checks 5 s apart before Zero(0) is
                        // sent. If that never happens the loop simply times out and the task goes
                        // on without zeroing.
                        while (true)
                        {
                            if (ctrlTaskData.WaitEvent.WaitOne(1000))
                            {
                                isAborted = true;
                                break;
                            }
                            if (Environment.TickCount64 - zeroBeginTick > 60000)
                                break;
                            double pSupply_kPa_G = Livedata.CtrllingPressureType == PressureType.Absolute ?
                                Livedata.PSupply_kPa - Livedata.BPMPressure_kPa_Abs : Livedata.PSupply_kPa;
                            if (Math.Abs(pSupply_kPa_G) < Math.Abs(zeroLimit_kPa))
                            {
                                if (ctrlTaskData.WaitEvent.WaitOne(5000))
                                {
                                    isAborted = true;
                                    break;
                                }
                                pSupply_kPa_G = Livedata.CtrllingPressureType == PressureType.Absolute ?
                                    Livedata.PSupply_kPa - Livedata.BPMPressure_kPa_Abs : Livedata.PSupply_kPa;
                                if (Math.Abs(pSupply_kPa_G) < Math.Abs(zeroLimit_kPa))
                                {
                                    PositiveSupplyPM.PMCommands.Zero(0d);
                                    break;
                                }
                            }
                        }
                        //Build up the supply pressure
                        if (!isAborted && Instance.IPMH.IsOnline)
                        {
                            var ipmh = Instance.IPMH;
                            // IPMH's union URV in kPa is moved to the board's pressure type with a
                            // fixed 100 kPa offset rather than the live barometric value, and the
                            // supply target is 80% of that. An absolute 700 kPa URV on a gauge
                            // board gives 600, so the target is 480 kPa.
                            double urv_kPa = UnitConvertToKPa(ipmh.Channel.UnionRange.URV, ipmh.Channel.UnionRange.PUnit);
                            if (ipmh.Channel.UnionRange.PType == PressureType.Absolute && Livedata.CtrllingPressureType != PressureType.Absolute)
                                urv_kPa -= 100;
                            else if (ipmh.Channel.UnionRange.PType != PressureType.Absolute && Livedata.CtrllingPressureType == PressureType.Absolute)
                                urv_kPa += 100;
                            double supplyTarget_kPa = urv_kPa * 0.8;
                            // Only v6 is set, giving 0x40, while waiting for the supply to build.
                            states = ConvetValveStates(false, false, false, false, false, false, true, false);
                            Commands.SetToManualControlMode(0f, 0f, 0f, states);
                            long supplyBeginTick = Environment.TickCount64;
                            // Polls once a second for up to 10 s; the supply is ready as soon as
                            // PSupply_kPa, in the board's pressure type, exceeds the target.
                            while (true)
                            {
                                if (ctrlTaskData.WaitEvent.WaitOne(1000))
                                {
                                    isAborted = true;
                                    break;
                                }
                                if (Environment.TickCount64 - supplyBeginTick > 10000)
                                {
                                    isSupplyReady = false;
                                    break;
                                }
                                if (Livedata.PSupply_kPa > supplyTarget_kPa)
                                {
                                    isSupplyReady = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    isSupplyReady = true;
                }
                // Starts from Abort and is overwritten only when no abort happened: 111 for a
                // supply that is not ready, 999 when the board refuses auto-tune, or Success from
                // the wait loop.
                invokeResult = XResult.Abort;
                if (!isAborted)
                {
                    if (!isSupplyReady)
                    {
                        SetControlRunningStatus(ControllerRunningStatus.AutoTuning, 111);
                        invokeResult = XResult.Failed_By_Execute;
                    }
                    else if (Commands.SetToAutoTune(role, true))
                    {
                        // Every 500 ms the board's own status and progress are copied into the
                        // local running status. The loop finishes when the board reports
                        // AutoTuning with progress of at least 100, or when the wait event is
                        // signalled.
                        while (true)
                        {
                            if (ctrlTaskData.WaitEvent.WaitOne(500))
                            {
                                isAborted = true;
                                invokeResult = XResult.Abort;
                                break;
                            }
                            SetControlRunningStatus(Status_Original, ControlExecutingProgress_Original);
                            if (Livedata.CtrlStatus == ControllerRunningStatus.AutoTuning && Livedata.CtrlExecutingProgress >= 100)
                            {
                                invokeResult = XResult.Success;
                                break;
                            }
                        }
                    }
                    else
                    {
                        SetControlRunningStatus(ControllerRunningStatus.AutoTuning, 999);
                        invokeResult = XResult.Failed_By_Execute;
                    }
                }
                // Any abort, before or during tuning, puts the board back in measure mode and
                // reports Abort.
                if (isAborted)
                {
                    ControlCommands.SetToMeasure(true);
                    invokeResult = XResult.Abort;
                }
                return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
            });
            if (autoTuneTask != null)
                result = true;
            else
                _ChangeToThePressureFunctionalItem = null;
            return result;
        }

        /// <summary>
        /// Creates one unconfigured filter per channel kind. PMFilterProcessedValue configures each
        /// one on first use once it is enabled and its module is online. Calling this again
        /// replaces the filters and drops their history.
        /// </summary>
        private void InitializePMFilterDic()
        {
            PMFilterDic = new System.Collections.Generic.Dictionary<BoardFilterPMType, ProcessFunctions.Filter>();
            PMFilterDic.Add(BoardFilterPMType.Controlling, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.IPMH, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.IPML, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PS, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.VS, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.Ext, new ProcessFunctions.Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.ATM, new ProcessFunctions.Filter(null, Unit.Empty));
        }

        /// <summary>
        /// The private setter is the only place that publishes a frame, apart from the ref update
        /// during module bring-up. Each assignment also copies the frame's status, target and
        /// progress into the base class fields those members refer to.
        /// </summary>
        public GasBoardLiveData Livedata
        {
            get => _Livedata;
            private set
            {
                _Livedata = value;
                Status_Original = _Livedata.CtrlStatus;
                TargetParams.InternalTargetPressure_kPa_FromLivedata = _Livedata.Target;
                ControlExecutingProgress_Original = _Livedata.CtrlExecutingProgress;
            }
        }

        internal GasBoardLiveDiagnosis BoardLiveDiagnosis { get => _BoardLiveDiagnosis; }
        /// <summary>
        /// Fixed indices into the lists filled by the constructor: IPMH is internal 0, IPML
        /// internal 1, EPM external 0.
        /// </summary>
        public TelveriaPressureModule IPMH { get => _InternalModules[0]; }
        public TelveriaPressureModule IPML { get => _InternalModules[1]; }
        public TelveriaPressureModule EPM { get => _ExternalModules[0]; }
        public TelveriaPressureModule PositiveSupplyPM { get => _SupplyModules[0]; }
        public TelveriaPressureModule VaccumSupplyPM { get => _SupplyModules[1]; }
        public TelveriaPressureModule OuterBPM { get => _OuterBPM; }
        public TelveriaPressureModule InnerBPM { get => _InnerBPM; }

        /// <summary>
        /// Prefers the outer barometric module while it is online and otherwise returns the inner
        /// one, whether or not the inner one is online.
        /// </summary>
        public override TelveriaPressureModule ATMRefModule
        {
            get
            {
                if (_OuterBPM.IsOnline)
                    return _OuterBPM;
                else
                    return _InnerBPM;
            }
        }

        RangeSelectionMode _RangeSelectionMode;
        /// <summary>
        /// Auto mode turns on auto-range for every online controllable module and gives IPML the
        /// same unit as IPMH. Manual mode turns auto-range off only on the controlling module. The
        /// board is told last, and the stored mode changes only if the board accepts; channel
        /// settings changed before a refusal remain. ControllingModule must be set, because its
        /// address is sent.
        /// </summary>
        public override RangeSelectionMode RangeSelectionMode
        {
            get
            {
                return _RangeSelectionMode;
            }
            set
            {
                if (value == RangeSelectionMode.Auto)
                {
                    // IPMH is the unit reference. Only IPML's unit is changed, and its pressure
                    // type and digits are kept.
                    var refPM = Instance.IPMH;
                    foreach (var pm in ControllableModules)
                    {
                        if (pm.IsOnline)
                        {
                            pm.Channel.SetIsAutoRangeEnabled(true);
                        }
                    }
                    //Ensure UnionRange PUnit is equal
                    if (Instance.IPMH.IsOnline && Instance.IPML.IsOnline &&
                        !Instance.IPMH.Channel.PUnit.Id.Equals(Instance.IPML.Channel.PUnit.Id))
                    {
                        var low = Instance.IPML;
                        low.Channel.SetParameters(low.Channel.PType, refPM.Channel.PUnit, low.Channel.Range.Digits);
                    }
                }
                else
                {
                    foreach (var pm in ControllableModules)
                    {
                        if (ControllingModule == pm)
                            pm.Channel.SetIsAutoRangeEnabled(false);
                        else
                            pm.Channel.SetIsAutoRangeEnabled(true);
                    }
                }
                //Send the command to the control board
                if (Commands.SetControlPressureModule(value == RangeSelectionMode.Auto, (byte)(ControllingModule.PMCommParams.Address - 0x81)))
                    _RangeSelectionMode = value;
            }
        }

        internal GasControlSettingParameters ControlSettingParams { get => _ControlSettingParams; private set => _ControlSettingParams = value; }

        /// <summary>
        /// The base lookup goes first. The barometric and supply addresses 0x85 to 0x88 map to
        /// their modules only while those are online; any other address, or an offline module,
        /// gives null.
        /// </summary>
        public override TelveriaPressureModule GetForwardModule(int address)
        {
            var result = base.GetForwardModule(address);
            if (result != null)
                return result;
            else
            {
                switch (address)
                {
                    case 0x85:
                        if (_OuterBPM.IsOnline)
                            result = _OuterBPM;
                        break;
                    case 0x86:
                        if (_InnerBPM.IsOnline)
                            result = _InnerBPM;
                        break;
                    case 0x87:
                        if (PositiveSupplyPM.IsOnline)
                            result = PositiveSupplyPM;
                        break;
                    case 0x88:
                        if (VaccumSupplyPM.IsOnline)
                            result = VaccumSupplyPM;
                        break;
                    default:
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Maps the board's module index to a module: 0 and 1 select internal modules, and 2 or
        /// more select external ones at index − 2, clamped to the last external module. With one
        /// external module, index 5 becomes 2 and gives EPM. Index 1 with only one internal module
        /// gives null and changes nothing.
        /// </summary>
        private void InternalSetCurrentControllingModule(bool isAutoRange, byte ctrlModuleIndex)
        {
            TelveriaPressureModule selectedModule = null;
            if (ctrlModuleIndex < 2)
            {
                if (ctrlModuleIndex < InternalModules.Count)
                    selectedModule = InternalModules[ctrlModuleIndex];
            }
            else
            {
                if (ctrlModuleIndex >= ExternalModules.Count + 2)
                    ctrlModuleIndex = (byte)(ExternalModules.Count + 2 - 1);
                selectedModule = ExternalModules[ctrlModuleIndex - 2];
            }
            if (selectedModule != null)
            {
                bool needSwitch = false;
                TelveriaPressureModule lastPM = null;
                if (ControllingModule != null)
                {
                    lastPM = ControllingModule;
                    needSwitch = ControllingModule != selectedModule;
                }
                ControllingModule = selectedModule;
                // A pending item from SetControllingModuleRange takes precedence over the module's
                // own selected item, and it is used only once.
                if (_ChangeToThePressureFunctionalItem != null)
                {
                    ControllingFunctionItem = _ChangeToThePressureFunctionalItem;
                    _ChangeToThePressureFunctionalItem = null;
                }
                else
                {
                    ControllingFunctionItem = ControllingModule.Channel.SelectedPressureFunctionalItem;
                }
                // In manual mode a real switch gives auto-range back to the previous module and
                // locks the newly selected one, as the Manual branch of RangeSelectionMode does.
                if (needSwitch && !isAutoRange)
                {
                    lastPM.Channel.SetIsAutoRangeEnabled(true);
                    selectedModule.Channel.SetIsAutoRangeEnabled(false);
                }
            }
        }

        /// <summary>
        /// The local copy is replaced only after the board accepts the parameters, so
        /// ControlSettingParams always holds the last accepted set.
        /// </summary>
        internal bool SetControlSettingParameters(GasControlSettingParameters ctrlSettingParams)
        {
            if (Commands.SetControlSettingParams(ctrlSettingParams))
            {
                ControlSettingParams = ctrlSettingParams;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Read at the end of every poll cycle, so a new value applies from the next wait; values
        /// smaller than the poll time give no wait at all.
        /// </summary>
        public int CommunicationMilliseconds
        {
            get => _CommunicationIntervalMilliseconds;
            set => _CommunicationIntervalMilliseconds = value;
        }

        /// <summary>
        /// Start background communication task
        /// </summary>
        public override bool StartDaemon()
        {
            // The exit flags are cleared before starting, so a restart after StopDaemon does not
            // exit at once. Threads are created only if none exist; a poller still ending after
            // StopDaemon is waited for first.
            if (_IsExitCommunicatingThreadFlag && _CommunicatingThread != null)
            {
                // The joins are repeated every 100 ms while both events are set again, so a thread
                // that went back to waiting on either event wakes and sees its exit flag.
                while (!_CommunicatingThread.Join(100))
                {
                    _SuspendEvent.Set();
                    _CommunicatingIntervalEvent.Set();
                }
                _CommunicatingThread = null;
            }
            _IsExitCommunicatingThreadFlag = false;
            _SuspendEvent.Set();
            if (_CommunicatingThread == null)
            {
                _CommunicatingThread = new System.Threading.Thread(OnCommunicating);
                _CommunicatingThread.IsBackground = true;
                _CommunicatingThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                _CommunicatingThread.Start();
            }
            _IsExitRunningThreadFlag = false;
            if (_RunningThread == null)
            {
                _RunningThread = new System.Threading.Thread(OnRunning);
                _RunningThread.IsBackground = true;
                _RunningThread.Start();
            }
            //Start Control Task
            StartControlTaskDaemon();
            // Reports Connected and returns true once both threads and the control-task daemon
            // have been started.
            ConnectionStatus = BoardConnectionStatus.Connected;
            return true;
        }

        /// <summary>
        /// Stop background communication task
        /// </summary>
        public override bool StopDaemon()
        {
            // Stops the pressure-change timer, then the control-task daemon, then signals the
            // threads.
            StopPressureChangeCalculatorUpdateTimer();
            StopControlTaskDaemon();
            // Both wait events are set so each thread wakes and sees its exit flag. The joins wait
            // at most 100 ms; the communicating thread is kept until it ends, and StartDaemon
            // waits for it.
            _IsExitCommunicatingThreadFlag = true;
            _SuspendEvent.Set();
            _CommunicatingIntervalEvent.Set();
            _IsExitRunningThreadFlag = true;
            _RunningWaitEvent.Set();
            _RunningThread?.Join(100);
            _RunningThread = null;
            if (_CommunicatingThread?.Join(100) == true)
                _CommunicatingThread = null;
            ConnectionStatus = BoardConnectionStatus.Disconnected;
            return true;
        }

        /// <summary>
        /// Suspend background communication task
        /// </summary>
        public override bool SuspendDaemon()
        {
            // Closing the gate lets the communicating thread finish its current poll and wait,
            // then block. The running thread then idles, because no further frames signal it.
            ConnectionStatus = BoardConnectionStatus.Suspent;
            _SuspendEvent.Reset();
            return true;
        }

        /// <summary>
        /// Resume background communication task
        /// </summary>
        public override bool ResumeDaemon()
        {
            // Also reopens a gate that OnCommunicating closed after losing the connection.
            _SuspendEvent.Set();
            ConnectionStatus = BoardConnectionStatus.Connected;
            return true;
        }

        #region Thread of this class
        /// <summary>
        /// Polls the board forever until the exit flag is set. With LiveDataRunningMode 0 every
        /// poll asks for All. Otherwise the kind rotates Calibration, Voltage, Temperature,
        /// ReadValveStatus, Exception, All, so a full frame arrives every sixth poll and the first
        /// poll asks for Calibration.
        /// </summary>
        private void OnCommunicating()
        {
            int lastLiveDataModuleFlag = 0;
            GasBoardLiveDataType liveDataType = GasBoardLiveDataType.Default;
            int communicateFailedCount = 0;
            while (!_IsExitCommunicatingThreadFlag)
            {
                long beginTick = System.Environment.TickCount64;
                if (LiveDataRunningMode == 0)
                    lastLiveDataModuleFlag = 0;
                else
                {
                    lastLiveDataModuleFlag++;
                    if (lastLiveDataModuleFlag > 5)
                        lastLiveDataModuleFlag = 0;
                }
                //Get Livedata
                switch (lastLiveDataModuleFlag)
                {
                    case 0:
                        liveDataType = GasBoardLiveDataType.All;
                        break;
                    case 1:
                        liveDataType = GasBoardLiveDataType.Calibration;
                        break;
                    case 2:
                        liveDataType = GasBoardLiveDataType.Voltage;
                        break;
                    case 3:
                        liveDataType = GasBoardLiveDataType.Temperature;
                        break;
                    case 4:
                        liveDataType = GasBoardLiveDataType.ReadValveStatus;
                        break;
                    case 5:
                        liveDataType = GasBoardLiveDataType.Exception;
                        break;
                    default:
                        liveDataType = GasBoardLiveDataType.All;
                        break;
                }
                // Each success resets the failure count, stores the frame for the running thread
                // and wakes it; failed polls leave the previous frame in place.
                if (Commands.GetLiveData(liveDataType, IsControllingStabled || IsVentingStabled, out var liidveData))
                {
                    communicateFailedCount = 0;
                    _InternalLiveData = liidveData;
                    _RunningWaitEvent.Set();
                }
                else
                {
                    communicateFailedCount++;
                }
                // After five failures in a row it logs and checks the connection. If the board is
                // gone it closes the gate and sets Reconnecting, and the thread stays blocked
                // until ResumeDaemon or StartDaemon opens the gate. If the check passes, polling
                // simply continues.
                if (communicateFailedCount >= 5)
                {
                    communicateFailedCount = 0;
                    LogHelper.Error("Controller board communication failed count >= 5");
                    if (!ControlBoard.CheckConnection(out var firmwareVersion, out var sn))
                    {
                        LogHelper.Error("Controller board is not connected");
                        _SuspendEvent.Reset();
                        ConnectionStatus = BoardConnectionStatus.Reconnecting;
                    }
                }
                var endTick = System.Environment.TickCount64;
                var ticks = endTick - beginTick;
                // Waits only for the rest of the period; with a 100 ms interval a 30 ms poll waits
                // 70 ms, and a 130 ms poll gives a negative value and waits 0.
                int mseconds = CommunicationMilliseconds - (int)ticks;
                _CommunicatingIntervalEvent.WaitOne(mseconds < 0 ? 0 : mseconds);
                // Suspension is checked after the sleep, and the exit flag is read again at the
                // top of the loop once the gate opens.
                _SuspendEvent.WaitOne();
            }
        }

        /// <summary>
        /// Runs once per signalled frame. It filters and publishes the frame, then updates the
        /// switch state, the controlling module, the barometric, internal, supply and external
        /// modules, and the controlling pressures. After that come events, statistics, stability,
        /// auto-zero and door damping, diagnosis and finally OnLivedataUpdating.
        /// </summary>
        private void OnRunning()
        {
            // The external-module setting is read from configuration once when the thread starts,
            // so a change takes effect only after the daemon restarts.
            var liveDataExMode = MfrConfigManager.GetProductFeatureConfig().Const850Config.IsExternalPMEnabled;

            ulong runTimes = 0;
            StartPressureChangeCalculatorUpdateTimer();
            PressureFunctionalItem lastControllingFunctionItem = null;
            while (!_IsExitRunningThreadFlag)
            {
                _RunningWaitEvent.WaitOne();
                // Filtering runs here, on the running thread, and the filters keep their state
                // from frame to frame.
                GasBoardLiveData livedata =
                    PMFilterEnable ? PMFilterProcessedValue(_InternalLiveData)
                    : _InternalLiveData;
                bool runningStatusChange = false;
                bool moduleStatusChange = false;
                // Changes are detected against the previous frame, so they must be checked before
                // the new frame replaces Livedata.
                if (Livedata.CtrlStatus != livedata.CtrlStatus)
                    runningStatusChange = true;
                if (Livedata.IsCtrlModuleChanging != livedata.IsCtrlModuleChanging ||
                    Livedata.CurrentCtrlModuleIndex != livedata.CurrentCtrlModuleIndex)
                    moduleStatusChange = true;
                Livedata = livedata;
                // A change in switch state records the action value together with the frame's
                // switching type and the controlling item, and plays a prompt.
                bool switchStsChange = UpdateSwitchStatus(Livedata.SwitchTestSignalLevel);

                if (switchStsChange)
                {
                    UpdateSwitchActionData(ControllingFunctionItem, SwitchStatus, livedata.SwitchingValueType, Livedata.SwitchActionValue, Livedata.CtrllingPressureType);
                    IXVOTRA.Platform.SoundManager.SwitchActionPrompt();
                }

                #region update PressureModule status
                // Runs when the board's module-changing flag or index changed, and also on every
                // frame while the controlling module is missing or offline. While the board
                // reports that it is changing, only the changing event is raised. Afterwards the
                // board's index is applied and the event is raised again with true.
                if (moduleStatusChange || (ControllingModule?.IsOnline ?? false) == false)
                {
                    if (Livedata.IsCtrlModuleChanging)
                    {
                        TriggerOnControlModuleChangingEvent(false);
                    }
                    else
                    {
                        InternalSetCurrentControllingModule(RangeSelectionMode == RangeSelectionMode.Auto, Livedata.CurrentCtrlModuleIndex);
                        TriggerOnControlModuleChangingEvent(true);
                    }
                }

                //BPM Outer
                var bpmOuterOnline = Livedata.BPMOuterOnline;
                // When the online state matches, only the value is refreshed: the outer module
                // gets the frame's barometric reading in absolute kPa. When it differs, the module
                // is brought up or taken down.
                if (bpmOuterOnline == _OuterBPM.IsOnline)
                {
                    if (_OuterBPM.IsOnline)
                    {
                        _OuterBPM.Channel.SetProcessValues(PressureType.Absolute, PressureUnit.kPa, Livedata.BPMPressure_kPa_Abs);
                    }
                }
                else
                {
                    OnATMModuleOnlineStatusChanging(_OuterBPM, bpmOuterOnline);
                }
                //BPM Inner
                var bpmInnerOnline = Livedata.BPMInnerOnline;
                if (bpmInnerOnline == _InnerBPM.IsOnline)
                {
                    // The inner module shows a fixed 100 kPa while the outer one is online, and
                    // the frame's barometric reading otherwise. This is written even while the
                    // inner module is offline, as long as its state matches the frame.
                    var bpm_kPa = 100f;
                    if (!Livedata.BPMOuterOnline)
                        bpm_kPa = Livedata.BPMPressure_kPa_Abs;
                    _InnerBPM.Channel.SetProcessValues(PressureType.Absolute, PressureUnit.kPa, bpm_kPa);
                }
                else
                {
                    OnATMModuleOnlineStatusChanging(_InnerBPM, bpmInnerOnline);
                }

                //Code=Internal Module
                var pmOnlines = new bool[] { Livedata.IPMHOnline, Livedata.IPMLOnline };
                var pmGPressures_kPa = new float[] { Livedata.HighPMPressure_kPa, Livedata.LowPMPressure_kPa };
                var pmCount = pmOnlines.Length;
                var pmValueLength = pmGPressures_kPa.Length;
                for (int i = 0; i < pmCount && i < pmValueLength; i++)
                {
                    var pm = InternalModules[i];
                    if (pmOnlines[i] == pm.IsOnline)
                    {
                        if (pm.IsOnline)
                        {
                            if (pm != ControllingModule)//ControllingModule in OnlineChanged or Controller OnlineChanged
                            {
                                var pmch = pm.Channel;
                                UpdateAtmosphere(pm);
                                var funCItem = pmch.SelectedPressureFunctionalItem;
                                //Update PType
                                if (Livedata.CtrllingPressureType != funCItem.PType)
                                {
                                    pmch.SetParameters(Livedata.CtrllingPressureType, funCItem.PUnit, funCItem.Digits);
                                }
                                //Update Value
                                if (pmch.SelectedPressureFunctionalItem.InnerRange.PType != Livedata.CtrllingPressureType)
                                {
                                    var tValue = PressureHelper.ConvertPType(pmGPressures_kPa[i], PressureUnit.kPa, //Gas Output
                                        Livedata.CtrllingPressureType, pmch.SelectedPressureFunctionalItem.InnerRange.PType, Livedata.BPMPressure_kPa_Abs);
                                    pmch.SetProcessValues(pmch.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, tValue);
                                }
                                else
                                {
                                    pmch.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, pmGPressures_kPa[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        OnControlModuleOnlineStatusChanging(pm, true, pmOnlines[i], ref _Livedata, (byte)(i == 0 ? 0x81 : 0x82));
                    }
                }

                //Positive supple
                var positiveSupplyOnline = Livedata.PSupplyOnline;
                if (positiveSupplyOnline == PositiveSupplyPM.IsOnline)
                {
                    if (positiveSupplyOnline)
                    {
                        PositiveSupplyPM.Channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.PSupply_kPa);
                    }
                }
                else
                {
                    OnSupplyModuleOnlineStatusChangeing(PositiveSupplyPM, positiveSupplyOnline);
                }

                //Negative supply
                var vaccumSupplyOnline = Livedata.VSupplyOnline;
                if (vaccumSupplyOnline == VaccumSupplyPM.IsOnline)
                {
                    if (vaccumSupplyOnline)
                    {
                        VaccumSupplyPM.Channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.VSupply_kPa);
                    }
                }
                else
                {
                    OnSupplyModuleOnlineStatusChangeing(VaccumSupplyPM, vaccumSupplyOnline);
                }

                // The external module is handled only when exactly one exists and configuration
                // enables it. After it comes online here, auto-range is turned on for it.
                if (_ExternalModules.Count == 1 & liveDataExMode)
                {
                    var epm = _ExternalModules[0];
                    if (Livedata.EPMOnline == epm.IsOnline)
                    {
                        if (epm.IsOnline)
                        {
                            if (epm != ControllingModule)//ControllingModule in OnlineChanged or Controller OnlineChanged
                            {
                                var pmch = epm.Channel;
                                UpdateAtmosphere(epm);
                                var funCItem = pmch.SelectedPressureFunctionalItem;
                                //Update PType
                                if (Livedata.CtrllingPressureType != funCItem.PType)
                                {
                                    pmch.SetParameters(Livedata.CtrllingPressureType, funCItem.PUnit, funCItem.Digits);
                                }
                                var pValue = PressureHelper.ConvertPType(Livedata.ExtPMPressure_kPa, PressureUnit.kPa, //Gas Output
                                        Livedata.CtrllingPressureType, epm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, Livedata.BPMPressure_kPa_Abs);
                                pmch.SetProcessValues(epm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, pValue);
                            }
                        }
                    }
                    else
                    {
                        OnControlModuleOnlineStatusChanging(epm, false, Livedata.EPMOnline, ref _Livedata, 0x83);
                        if (epm.IsOnline)
                        {
                            epm.Channel.SetIsAutoRangeEnabled(true);
                        }
                    }
                }

                // The reading for the controlling module is chosen by whether it is the high, low
                // or external module. It is converted to the selected item's inner type when that
                // differs from the board's type; the external branch converts using the external
                // module's item type.
                if (ControllingModule.IsOnline)
                {
                    var ctrlModuleChannel = ControllingModule.Channel;
                    UpdateAtmosphere(ControllingModule);
                    //update ControllingFunctionItem
                    var fnItem = ctrlModuleChannel.SelectedPressureFunctionalItem;
                    if (Livedata.CtrllingPressureType != fnItem.PType)
                    {
                        ctrlModuleChannel.SetParameters(Livedata.CtrllingPressureType, fnItem.PUnit, fnItem.Digits);
                    }
                    if (IsHighControllingModule)
                    {
                        if (ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType != Livedata.CtrllingPressureType)
                        {
                            var pValue = PressureHelper.ConvertPType(Livedata.HighPMPressure_kPa, PressureUnit.kPa, //Gas Output
                                    Livedata.CtrllingPressureType, ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType, Livedata.BPMPressure_kPa_Abs);
                            ctrlModuleChannel.SetProcessValues(ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, pValue);
                        }
                        else
                        {
                            ctrlModuleChannel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.HighPMPressure_kPa);
                        }
                    }
                    else if (IsLowControllingModule)
                    {
                        if (ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType != Livedata.CtrllingPressureType)
                        {
                            var pValue = PressureHelper.ConvertPType(Livedata.LowPMPressure_kPa, PressureUnit.kPa,
                                Livedata.CtrllingPressureType, ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType, Livedata.BPMPressure_kPa_Abs);
                            ctrlModuleChannel.SetProcessValues(ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, pValue);
                        }
                        else
                        {
                            ctrlModuleChannel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.LowPMPressure_kPa);
                        }
                    }
                    else if (IsExtControllingModule)
                    {
                        if (ctrlModuleChannel.SelectedPressureFunctionalItem.InnerRange.PType != Livedata.CtrllingPressureType)
                        {
                            var module = _ExternalModules[0];
                            var pValue = PressureHelper.ConvertPType(Livedata.ExtPMPressure_kPa, PressureUnit.kPa, //Gas Output
                                    Livedata.CtrllingPressureType, module.Channel.SelectedPressureFunctionalItem.InnerRange.PType, Livedata.BPMPressure_kPa_Abs);
                            ctrlModuleChannel.SetProcessValues(module.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, pValue);
                        }
                        else
                        {
                            ctrlModuleChannel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.ExtPMPressure_kPa);
                        }
                    }
                    // Raised only when the selected item changes. The local starts as null, so the
                    // first online frame always raises it.
                    if (lastControllingFunctionItem != ctrlModuleChannel.SelectedPressureFunctionalItem)
                    {
                        TriggerOnControllingFunctionItemChangedEvent(ctrlModuleChannel.SelectedPressureFunctionalItem);
                        lastControllingFunctionItem = ctrlModuleChannel.SelectedPressureFunctionalItem;
                    }

                    // Each derived pressure falls back to the stage before it: Filtered to raw
                    // Pressure, Tared to Filtered, HeightCorrect to Tared, and Final to
                    // HeightCorrected. The gauge filtered value subtracts the barometric reading
                    // on an absolute board, so 201.3 with BPM 101.3 gives 100.
                    if (ctrlModuleChannel.VarMgr["Filtered"] is TPressureVar vFiltered)
                        FilteredPressure_kPa = vFiltered.Value_kPa;
                    else
                        FilteredPressure_kPa = Livedata.Pressure;
                    if (ctrlModuleChannel.VarMgr["Tared"] is TPressureVar vTared)
                        TaredPressure_kPa = vTared.Value_kPa;
                    else
                        TaredPressure_kPa = FilteredPressure_kPa;
                    if (ctrlModuleChannel.VarMgr["HeightCorrect"] is TPressureVar vCorrected)
                        HeightCorrectedPressure_kPa = vCorrected.Value_kPa;
                    else
                        HeightCorrectedPressure_kPa = TaredPressure_kPa;
                    if (ctrlModuleChannel.VarMgr.Ref.PV is TPressureVar vRef)
                        FinalPressure_kPa = vRef.Value_kPa;
                    else
                        FinalPressure_kPa = HeightCorrectedPressure_kPa;
                    FilteredPressure_kPa_G = Livedata.CtrllingPressureType == Obdalio.Core.PressureType.Absolute ?
                        FilteredPressure_kPa - Livedata.BPMPressure_kPa_Abs : FilteredPressure_kPa;
                }
                else
                {
                    //update pressure
                    var ctrlingPressure = FilteredPressure_kPa = HeightCorrectedPressure_kPa = Livedata.Pressure;
                    TaredPressure_kPa = ctrlingPressure;
                    FilteredPressure_kPa = ctrlingPressure;
                }
                if (runningStatusChange)
                {
                    // Raised after the module and pressure updates, using the new frame's status.
                    TriggerOnControllingStatusChangedEvent(livedata.CtrlStatus);
                }
                // Online modules add their trimmed-sensor value as a sample, which is null when
                // that variable is absent; offline modules have their samples cleared.
                foreach (var pm in TelveriaPressureModules)
                {
                    if (pm?.IsOnline ?? false)
                    {
                        PMValueStatisticalDataMgr.AddSample(pm, (pm.Channel.SelectedPressureFunctionalItem.VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TPressureVar)?.Value_kPa);
                    }
                    else if (pm != null)
                    {
                        PMValueStatisticalDataMgr.ClearSample(pm);
                    }
                }
                #endregion

                #region Stability
                // Controlling stability uses the final pressure, venting stability the gauge
                // filtered value, and the shared zero stability the filtered value; these feed the
                // stable flags that the next polls send to the board.
                ControllingStability.Execute(FinalPressure_kPa, null);
                VentingStability.Execute(FilteredPressure_kPa_G, null);
                ZeroSharedStability.SetValue(FilteredPressure_kPa);
                #endregion                
                OnStabilizing();
                OnAutoZeroing();
                OnFrontDoorDamping(Livedata.IsFrontDoorOpened);

                // runTimes starts at 0, so diagnosis runs on frames 0, 5, 10 and so on; at a 100
                // ms poll that is about every half second.
                if (runTimes % 5 == 0)
                    BoardLiveDiagnosis.Execute(this);
                OnLivedataUpdating?.Invoke(this);
                runTimes++;
            }
        }


        /// <summary>
        /// Adds or removes the abnormal entry only when the value actually changes, so setting it
        /// again does not duplicate the entry.
        /// </summary>
        internal bool IsHPMAndLPMRangeMismatch
        {
            get => _IsHPMAndLPMRangeMismatch;
            private set
            {
                if (value != _IsHPMAndLPMRangeMismatch)
                {
                    _IsHPMAndLPMRangeMismatch = value;
                    if (value)
                    {
                        ControlAbnormal.Add(GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_HPM_LPM_Mismatch));
                    }
                    else
                    {
                        ControlAbnormal.Remove(GasDiagnosicException.ERR_CODE_HPM_LPM_Mismatch);
                    }
                }
            }
        }

        public bool IsOverAutoTunningURV { get => _IsOverAutoTunningURV; set => _IsOverAutoTunningURV = value; }

        /// <summary>
        /// Handles a module going online or offline. Going online, it sets comm params at
        /// proxyAddress, registers the zero and measuring-rate methods and initializes the module.
        /// Only when that succeeds is it marked online and made controllable. A failed bring-up
        /// leaves it offline, so the next frame finds the same mismatch and tries again. The
        /// status-changed event is raised in every case.
        /// </summary>
        private void OnControlModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isInternalModule, bool isToOnline, ref GasBoardLiveData liveData, byte proxyAddress)
        {
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                //Regist Command
                pm.Channel.MethodMgr.Register<IZeroMethod>(pm);
                pm.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(pm);
                if (isInternalModule)
                {
                    // Internal modules are initialized through ExecuteFunc with the arguments 3
                    // and 100, external ones with 1 and 500.
                    if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                        pm.SetModuleStatus(ModuleStatus.Online);
                        AddControlableModule(pm);
                        // With both internal modules online, their URVs are made gauge by
                        // subtracting a fixed 100 kPa when absolute, then compared. IPMH absolute
                        // 200 gives 100, and against IPML gauge 150 that is a mismatch.
                        if (IPMH.IsOnline && IPML.IsOnline)
                        {
                            var unRValue_kPa = IPMH.Channel.UnionRange.PType == Obdalio.Core.PressureType.Absolute ?
                                IPMH.Channel.UnionRange.URV_kPa - 100 : IPMH.Channel.UnionRange.URV_kPa;
                            var unRValue_kPa2 = IPML.Channel.UnionRange.PType == Obdalio.Core.PressureType.Absolute ?
                                IPML.Channel.UnionRange.URV_kPa - 100 : IPML.Channel.UnionRange.URV_kPa;

                            if (unRValue_kPa < unRValue_kPa2)
                                IsHPMAndLPMRangeMismatch = true;
                            else
                                IsHPMAndLPMRangeMismatch = false;
                        }
                        // For IPMH only, its gauge URV is compared with the board's auto-tune
                        // upper limit after the same fixed 100 kPa conversion. Gauge URV 7000
                        // against an absolute limit of 6100, which gives 6000, sets the flag. A
                        // failed read clears it.
                        if (pm == IPMH)
                        {
                            if (Commands.GetAutoTuningPressureRange(out float autoTuningLower_kPa_A, out float autoTuningUpper_kPa_A, out PressureType ctrlParameter))
                            {
                                var urV_kPa = IPMH.Channel.UnionRange.PType == Obdalio.Core.PressureType.Absolute ?
                                    IPMH.Channel.UnionRange.URV_kPa - 100 : IPMH.Channel.UnionRange.URV_kPa;
                                // The AutoTuningUpper is converted into a uniform pressure type
                                var specAutoTuningUpper_kPa = ctrlParameter == Obdalio.Core.PressureType.Absolute ? autoTuningUpper_kPa_A - 100 : autoTuningUpper_kPa_A;
                                if (urV_kPa > specAutoTuningUpper_kPa)
                                {
                                    IsOverAutoTunningURV = true;
                                }
                                else
                                {
                                    IsOverAutoTunningURV = false;
                                }
                            }
                            else IsOverAutoTunningURV = false;
                        }
                    }
                }
                else
                {
                    if (CppiCommands.ExecuteFunc(1, 500, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                        pm.SetModuleStatus(ModuleStatus.Online);
                        // The external module's value is seeded from the frame's external reading,
                        // and it becomes controllable only when the feature allows control by
                        // external modules.
                        pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, liveData.ExtPMPressure_kPa);
                        if (Feature.IsSupplyExternalPMControl)
                            AddControlableModule(pm);
                    }
                }
            }
            else
            {
                if (pm == IPMH)
                {
                    this.IsOverAutoTunningURV = false;
                }
                // If the module going away was controlling while the board was controlling, the
                // board is put in measure mode before the module is taken down.
                if (ControllingModule == pm && Status == ControllerRunningStatus.Controlling)
                    SetMeasure(true);
                pm.SetModuleStatus(ModuleStatus.Offline);
                RemoveControlableModule(pm);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
                // Losing either internal module clears the range-mismatch flag, since the
                // comparison needs both.
                if (isInternalModule)
                    IsHPMAndLPMRangeMismatch = false;
            }
            TriggerOnPressureModuleStatusChangedEvent(pm, isInternalModule, isToOnline);
        }

        /// <summary>
        /// Same bring-up sequence as the pressure modules, with address 0x85 for the outer module
        /// and 0x86 for the inner one. Going offline while the board controls in absolute switches
        /// it to measure first. The ATM status event is raised in both directions.
        /// </summary>
        private void OnATMModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isToOnline)
        {
            if (isToOnline)
            {
                byte proxyAddress = pm == _OuterBPM ? (byte)0x85 : (byte)0x86;
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                //Regist Command
                pm.Channel.MethodMgr.Register<IZeroMethod>(pm);
                pm.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(pm);
                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                {
                    SoundManager.OnlinePrompt();
                    pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                    pm.SetModuleStatus(ModuleStatus.Online);
                }
            }
            else
            {
                if (PressureType == PressureType.Absolute && Status == ControllerRunningStatus.Controlling)
                    SetMeasure(true);
                pm.SetModuleStatus(ModuleStatus.Offline);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            TriggerOnATMModuleStatusChangedEvent(pm, isToOnline);
        }

        /// <summary>
        /// Supply modules get comm params and methods and become online only on successful
        /// initialization. They play no sounds, raise no events and never become controllable.
        /// </summary>
        private void OnSupplyModuleOnlineStatusChangeing(TelveriaPressureModule pm, bool isOnline)
        {
            if (isOnline)
            {
                byte proxyAddress = pm == PositiveSupplyPM ? (byte)0x87 : (byte)0x88;
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(ControlBoard.CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                //Regist Command
                pm.Channel.MethodMgr.Register<IZeroMethod>(pm);
                pm.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(pm);
                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    pm.SetModuleStatus(ModuleStatus.Online);
            }
            else
            {
                pm.SetModuleStatus(ModuleStatus.Offline);
                pm.UnInitialize();
            }
        }

        /// <summary>
        /// Atmosphere source order: the outer barometric value, then the inner one, then the
        /// frame's barometric reading in kPa. An online barometric module whose value is not a
        /// pressure variable leaves the atmosphere unchanged.
        /// </summary>
        private void UpdateAtmosphere(TelveriaPressureModule pm)
        {
            if (_OuterBPM.IsOnline)
            {
                if (_OuterBPM.Channel.VarMgr.Ref.PV is TPressureVar vAtmosphere)
                    pm.Channel.UpdateAtmosphere(vAtmosphere.Value, vAtmosphere.PUnit);
            }
            else if (_InnerBPM.IsOnline)
            {
                if (_InnerBPM.Channel.VarMgr.Ref.PV is TPressureVar vAtmosphere)
                    pm.Channel.UpdateAtmosphere(vAtmosphere.Value, vAtmosphere.PUnit);
            }
            else
            {
                pm.Channel.UpdateAtmosphere(Livedata.BPMPressure_kPa_Abs, PressureUnit.kPa);
            }
        }
        #endregion

        #region 数值过滤相关

        /// <summary>
        /// For each enabled filter whose module is online, the maximum delta is span in kPa ×
        /// 0.0005; a 1000 kPa span gives 0.5. SetConfig runs only when that delta differs from the
        /// filter's current one, for example after a range change. Any exception is swallowed and
        /// the frame is returned as far as it got.
        /// </summary>
        private GasBoardLiveData PMFilterProcessedValue(GasBoardLiveData livedata)
        {
            try
            {
                if (PMFilterDic != null)
                {
                    double span_urv = Double.NaN;
                    if (PMFilterDic[BoardFilterPMType.Controlling]?.Enable ?? false)
                    {
                        if (ControllingModule.IsOnline)
                        {
                            span_urv = UnitConvert(ControllingModule.Channel.Range.Span, ControllingModule.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.Controlling].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.Controlling].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.Pressure = (float)PMFilterDic[BoardFilterPMType.Controlling].Execute(livedata.Pressure, null);
                        }
                    }
                    if (PMFilterDic[BoardFilterPMType.IPMH]?.Enable ?? false)
                    {
                        if (IPMH.IsOnline)
                        {
                            span_urv = UnitConvert(IPMH.Channel.Range.Span, IPMH.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.IPMH].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.IPMH].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.HighPMPressure_kPa = (float)PMFilterDic[BoardFilterPMType.IPMH].Execute(livedata.HighPMPressure_kPa, null);
                        }                        
                    }
                    if (PMFilterDic[BoardFilterPMType.IPML]?.Enable ?? false)
                    {
                        if (IPML.IsOnline)
                        {
                            span_urv = UnitConvert(IPML.Channel.Range.Span, IPML.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.IPML].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.IPML].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.LowPMPressure_kPa = (float)PMFilterDic[BoardFilterPMType.IPML].Execute(livedata.LowPMPressure_kPa, null);
                        }                        
                    }
                    if (PMFilterDic[BoardFilterPMType.PS]?.Enable ?? false)
                    {
                        if (PositiveSupplyPM.IsOnline)
                        {
                            span_urv = UnitConvert(PositiveSupplyPM.Channel.Range.Span, PositiveSupplyPM.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.PS].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.PS].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.PSupply_kPa = (float)PMFilterDic[BoardFilterPMType.PS].Execute(livedata.PSupply_kPa, null);
                        }
                    }
                    if (PMFilterDic[BoardFilterPMType.VS]?.Enable ?? false)
                    {
                        if (VaccumSupplyPM.IsOnline)
                        {
                            span_urv = UnitConvert(VaccumSupplyPM.Channel.Range.Span, VaccumSupplyPM.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.VS].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.VS].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.VSupply_kPa = (float)PMFilterDic[BoardFilterPMType.VS].Execute(livedata.VSupply_kPa, null);
                        }
                    }
                    if (PMFilterDic[BoardFilterPMType.Ext]?.Enable ?? false)
                    {
                        if (IsExternalModuleOnline)
                        {
                            span_urv = UnitConvert(ExternalModules[0].Channel.Range.Span, ExternalModules[0].Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.Ext].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.Ext].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.ExtPMPressure_kPa = (float)PMFilterDic[BoardFilterPMType.Ext].Execute(livedata.ExtPMPressure_kPa, null);
                        }
                    }
                    if (PMFilterDic[BoardFilterPMType.ATM]?.Enable ?? false)
                    {
                        if (ATMRefModule.IsOnline)
                        {
                            span_urv = UnitConvert(ATMRefModule.Channel.Range.Span, ATMRefModule.Channel.Range.Unit, PressureUnit.kPa) * pmFilterPerFS;
                            if (span_urv != PMFilterDic[BoardFilterPMType.ATM].GetMaxDelta())
                                PMFilterDic[BoardFilterPMType.ATM].SetConfig(ProcessFunctions.FilterType.Exponential, span_urv, 1, PMFilterSeconds);
                            livedata.BPMPressure_kPa_Abs = (float)PMFilterDic[BoardFilterPMType.ATM].Execute(livedata.BPMPressure_kPa_Abs, null);
                        }
                    }
                }
            }
            catch
            {

            }
            return livedata;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Walks the frame's internal online statuses up to the number of internal modules and
        /// brings up only those reported online, each at its own address. Returns true once any of
        /// them reaches online.
        /// </summary>
        private bool InitializeInternalModules()
        {
            bool result = true;
            bool hasOnline = false;
            var onlineStatuses = Livedata.IPMOnlineStatuses;
            for (int i = 0; i < onlineStatuses.Length && i < InternalModules.Count; i++)
            {
                var isOnline = onlineStatuses[i];
                var pm = InternalModules[i];
                if (isOnline)
                {
                    OnControlModuleOnlineStatusChanging(pm, true, isOnline, ref _Livedata, pm.PMCommParams.Address);
                    if (pm.IsOnline)
                        hasOnline |= result;
                }
            }
            return hasOnline;
        }

        /// <summary>
        /// Brings up only the barometric modules the frame reports online; offline ones are left as
        /// they are.
        /// </summary>
        private void InitializeATMModule()
        {
            var bpmOuterOnline = Livedata.BPMOuterOnline;
            if (bpmOuterOnline)
            {
                OnATMModuleOnlineStatusChanging(_OuterBPM, bpmOuterOnline);
            }
            var bpmInnerOnline = Livedata.BPMInnerOnline;
            if (bpmInnerOnline)
            {
                OnATMModuleOnlineStatusChanging(_InnerBPM, bpmInnerOnline);
            }
        }

        #endregion
        #region IXVOTRA operation
        /// <summary>
        /// Pump exhaust process
        /// </summary>
        public bool SetGasPumpExhaustProcess()
        {
            // The Exhausting status is shown at 0 before the task is queued, and the method
            // returns true only when the task starts.
            bool result = false;
            int process = 0;
            SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);
            var setGasPumpExhaustProcessNewTask = this.StartNewControlTask((ctrlTaskData) =>
            {
                XResult invokeResult = XResult.Abort;
                //stop controller and open vent valve
                if (!Commands.SetToManualControlMode(0f, 0f, 0f, ConvetValveStates(true, false, false, false, false, false, false, false)))
                {
                    invokeResult = XResult.Failed_By_Execute;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }
                if (ctrlTaskData.WaitEvent.WaitOne(2000))
                {
                    invokeResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }

                process = 10;
                SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);

                //begin
                float vpwm = 0;
                double hisPSupply_kPa = Livedata.PSupply_kPa;
                // Uses IPMH's channel range URV, not its union range, as the ceiling for both
                // ramps.
                double urV = UnitConvertToKPa(IPMH.Channel.Range.URV, IPMH.Channel.PUnit);
                int span = 300;
                float targetPressure = 0;
                int limitCount = 0;
                // The supply target is 0 on a gauge board and 100 kPa on an absolute one, with a
                // ±5 kPa band.
                if (Livedata.CtrllingPressureType == PressureType.Absolute)
                {
                    targetPressure = 100f;
                }
                // Every 300 ms the first output rises by 0.1, up to 1. It rises only while the
                // high reading is below 90% of URV and the supply has not fallen under 90% of its
                // last value. The loop ends in the target band, or at full output with the supply
                // within ±10% of its last value. limitCount allows 21 passes, and the 22nd aborts;
                // progress climbs by 5 up to 50.
                while (true)
                {
                    if (limitCount > 20)
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (Livedata.HighPMPressure_kPa < urV * 0.9 &&
                        hisPSupply_kPa * 0.9 < Livedata.PSupply_kPa)
                    {
                        vpwm += 0.1f;
                        if (vpwm >= 1)
                            vpwm = 1;
                    }
                    if (!Commands.SetToManualControlMode(vpwm, 0f, 0f, ConvetValveStates(true, false, false, false, false, false, false, false)))
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (ctrlTaskData.WaitEvent.WaitOne(span))
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (Livedata.PSupply_kPa > targetPressure - 5 && Livedata.PSupply_kPa < targetPressure + 5)
                    {
                        break;
                    }
                    else if (vpwm >= 1 && Livedata.PSupply_kPa > hisPSupply_kPa * 0.9 && Livedata.PSupply_kPa < hisPSupply_kPa * 1.1)
                    {
                        break;
                    }
                    hisPSupply_kPa = Livedata.PSupply_kPa;
                    limitCount++;
                    process += 5;
                    if (process > 50)
                        process = 50;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);
                }
                // Full first output, then a 1 s wait, before the second phase.
                if (!Commands.SetToManualControlMode(1, 0f, 0.0f, ConvetValveStates(true, false, false, false, false, false, false, false)))
                {
                    invokeResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }
                else if (ctrlTaskData.WaitEvent.WaitOne(1000))
                {
                    invokeResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }
                //open v3 valve
                process = 50;
                SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);
                // Same pattern for the second output with vent and v3 open (0x09), checked against
                // the vacuum supply. Progress climbs from 50 up to 90.
                float upwm = 0;
                limitCount = 0;
                double hisVSupply_kPa = Livedata.VSupply_kPa;
                while (true)
                {
                    if (limitCount > 20)
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (Livedata.HighPMPressure_kPa < urV * 0.9 && Livedata.VSupply_kPa * 0.9 > hisVSupply_kPa)
                    {
                        upwm += 0.1f;
                        if (upwm >= 1)
                            upwm = 1;
                    }
                    if (!Commands.SetToManualControlMode(1f, upwm, 0f, ConvetValveStates(true, false, false, true, false, false, false, false)))
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (ctrlTaskData.WaitEvent.WaitOne(span))
                    {
                        invokeResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                    }
                    if (Livedata.VSupply_kPa > targetPressure - 5 && Livedata.VSupply_kPa < targetPressure + 5)
                    {
                        break;
                    }
                    else if (upwm >= 1 && Livedata.VSupply_kPa > hisVSupply_kPa * 0.9 && Livedata.VSupply_kPa < hisVSupply_kPa * 1.1)
                    {
                        break;
                    }
                    hisVSupply_kPa = Livedata.VSupply_kPa;
                    limitCount++;
                    process += 5;
                    if (process > 90)
                        process = 90;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);
                }
                //open the v3 valve fully
                if (!Commands.SetToManualControlMode(1f, 1f, 0f, ConvetValveStates(true, false, false, true, false, false, false, false)))
                {
                    invokeResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }
                else if (ctrlTaskData.WaitEvent.WaitOne(1000))
                {
                    invokeResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.Exhausting, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
                }
                process = 100;
                SetControlRunningStatus(ControllerRunningStatus.Exhausting, process);
                invokeResult = XResult.Success;
                return new ControlTaskResult(ctrlTaskData.TaskId, invokeResult);
            });

            if (setGasPumpExhaustProcessNewTask != null)
            {
                result = true;
            }
            return result;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Packs the flags into one byte with vent as bit 0 (0x01) and v1 to v7 as bits 1 to 7
        /// (0x02 to 0x80); vent plus v3 gives 0x09.
        /// </summary>
        private byte ConvetValveStates(bool vent,
            bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool v7)
        {
            byte states = 0;

            if (vent)
                states |= 0x01;
            if (v1)
                states |= 0x02;
            if (v2)
                states |= 0x04;
            if (v3)
                states |= 0x08;
            if (v4)
                states |= 0x10;
            if (v5)
                states |= 0x20;
            if (v6)
                states |= 0x40;
            if (v7)
                states |= 0x80;
            return states;
        }
        #endregion
        #region Control Task Daemon

        /// <summary>
        /// The local feature flag changes only after the board accepts the command.
        /// </summary>
        public override bool SetDeadBandSelfAdaptiveEnable(bool enable)
        {
            if(Commands.SetDeadBandSelfAdaptiveEnable(enable))
            {
                GasFeature.DeadBandSelfAdaptiveEnable = enable;
                return true;
            }
            else
                return false;
        }

        #endregion
        #region Operation data recording

        /// <summary>
        /// Copies one frame into a recording entry. The exception bytes are written as
        /// BitConverter's hyphenated hex, or empty when there are none. The settings are rebuilt
        /// from configuration on every call. Only Calibration, Voltage and Temperature frames get
        /// their sub-record. The entry is timestamped in local time and protobuf-serialized; any
        /// failure is swallowed so recording never disturbs the caller.
        /// </summary>
        public void AddOperationData(GasBoardLiveData boardLiveData)
        {
            try
            {
                var data = new OperationLivedata_Gas();
                data.LiveDataType = (byte)boardLiveData.LiveDataType;
                data.CtrlStatus = (byte)boardLiveData.CtrlStatus;
                data.CtrlExecutingProgress = boardLiveData.CtrlExecutingProgress;
                data.ctrlModule = boardLiveData.CurrentCtrlModuleIndex;
                data.ModulesStatus = boardLiveData.ModulesStatus;
                data.CtrllingPressureType = (byte)boardLiveData.CtrllingPressureType;
                data.Target = boardLiveData.Target;
                data.Pressure = boardLiveData.Pressure;
                data.HighPMPressure_kPa = boardLiveData.HighPMPressure_kPa;
                data.LowPMPressure_kPa = boardLiveData.LowPMPressure_kPa;
                data.PSupply_kPa = boardLiveData.PSupply_kPa;
                data.VSupply_kPa = boardLiveData.VSupply_kPa;
                data.ExtPMPressure_kPa = boardLiveData.ExtPMPressure_kPa;
                data.BPMPressure_kPa_Abs = boardLiveData.BPMPressure_kPa_Abs;
                data.VIn = boardLiveData.VIn;
                data.VOut = boardLiveData.VOut;
                data.PumpPWM = boardLiveData.PumpPWM;
                data.DO1 = boardLiveData.DO1;
                data.DO2 = boardLiveData.DO2;
                data.DI = boardLiveData.DI;
                data.SwitchStatusByte = boardLiveData.SwitchStatusByte;
                data.SwitchActionValue = boardLiveData.SwitchActionValue;
                data.ExtVentValveOpenedRatio = boardLiveData.ExternalVentValveOpendRatio;
                data.Exception = boardLiveData.Exception?._exceptionBytes == null ? string.Empty : BitConverter.ToString(boardLiveData.Exception?._exceptionBytes);
                data.Setting = GetOperationDataSetting();

                switch (boardLiveData.LiveDataType)
                {
                    case GasBoardLiveDataType.Calibration:
                        data.Calibration = GetOperationCalibrationLiveData(boardLiveData);
                        break;
                    case GasBoardLiveDataType.Voltage:
                        data.Voltage = GetOperationVoltageLiveData(boardLiveData);
                        break;
                    case GasBoardLiveDataType.Temperature:
                        data.Temperature = GetOperationTemperatureLiveData(boardLiveData);
                        break;
                }

                var op = new OperationData();
                op.Type = OperationDataType.LiveDataGas;
                op.DateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff");
                op.Data = IXVOTRA.Common.CommonMethod.ProtobufSerialize(data);

                OperationDataManager.Entity.AddOperationData(op);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns null when the frame has no temperature block; the voltage and calibration
        /// helpers below follow the same rule.
        /// </summary>
        OperationTemperatureLiveData GetOperationTemperatureLiveData(GasBoardLiveData boardLiveData)
        {
            if (boardLiveData.TemperatureData == null)
            {
                return null;
            }
            var data = new OperationTemperatureLiveData();
            data.PumpRPM = boardLiveData.TemperatureData.PumpRPM;
            data.SensorValveTerminalTemperature = boardLiveData.TemperatureData.SensorValveTerminalTemperature;
            return data;
        }

        OperationVoltageLiveData GetOperationVoltageLiveData(GasBoardLiveData boardLiveData)
        {
            if (boardLiveData.VoltageData == null)
            {
                return null;
            }
            var data = new OperationVoltageLiveData();
            data.VCC_D24V = boardLiveData.VoltageData.VCC_D24V;
            data.VCC_D12V = boardLiveData.VoltageData.VCC_D12V;
            data.VCC_D12V_ADJ = boardLiveData.VoltageData.VCC_D12V_ADJ;
            data.VCC_D7V = boardLiveData.VoltageData.VCC_D7V;
            data.VCC_SOURCE_CDP7V = boardLiveData.VoltageData.VCC_SOURCE_CDP7V;
            data.VCC_SOURCE_CDP7V1 = boardLiveData.VoltageData.VCC_SOURCE_CDP7V1;
            data.VCC_CDP7V = boardLiveData.VoltageData.VCC_CDP7V;
            data.VCC_EX_CDP7V = boardLiveData.VoltageData.VCC_EX_CDP7V;
            data.VCC_D5V = boardLiveData.VoltageData.VCC_D5V;
            data.A_3V3 = boardLiveData.VoltageData.A_3V3;
            return data;
        }

        /// <summary>
        /// Shoot-through is taken from configuration only on hardware with major version 5 or
        /// higher that has an electronic regulator, and is false otherwise.
        /// </summary>
        OperationSetting GetOperationDataSetting()
        {
            var data = new OperationSetting();
            var controllerConfig = UserConfigManager.GetControllerConfig();
            var boardFeatureConfig = MfrConfigManager.GetCommonBoardFeatureConfig();
            var slewRateConfig = UserConfigManager.GetControllerSlewRateConfig();
            var ventSlewRateConfig = UserConfigManager.GetVentSlewRateConfig();
            var volumeConfig = UserConfigManager.GetVolumeOptionConfig();
            var shootThrough = false;
            if (Instance.GasFeature.HardwareInfo.Major >= 5)
            {
                if (Instance.GasFeature.HardwareInfo.HasElecPressureRugulator)
                    shootThrough = boardFeatureConfig.ElectronicDecompressorShootThrough;
            }
            data.RangeSelectionMode = (byte)controllerConfig.RangeSelectionMode;
            data.PressureType = (byte)controllerConfig.PressureType;
            data.SlewRateType = slewRateConfig.SlewRateType;
            data.SlewRatekPaPerSeconds = slewRateConfig.SlewRatekPaPerSeconds;
            data.VentSlewRateType = ventSlewRateConfig.SlewRateType;
            data.VentSlewRatekPaPerSeconds = ventSlewRateConfig.SlewRatekPaPerSeconds;
            data.VolumeType = (int)volumeConfig.VolumeType;
            data.VolumeML_Fixed = volumeConfig.VolumeML_Fixed;
            data.MuteControlEnable = controllerConfig.MuteControlEnable;
            data.DeadBandSelfAdaptiveEnable = boardFeatureConfig.DeadBandSelfAdaptiveEnable;
            data.ElectronicDecompressorShootThrough = shootThrough;
            return data;
        }

        OperationCalibrationLiveData GetOperationCalibrationLiveData(GasBoardLiveData boardLiveData)
        {
            if (boardLiveData.CalibrationData == null)
            {
                return null;
            }
            var data = new OperationCalibrationLiveData();
            data.IPMHRaw_kPa = boardLiveData.CalibrationData.IPMHRaw_kPa;
            data.IPMLRaw_kPa = boardLiveData.CalibrationData.IPMLRaw_kPa;
            data.BPMRaw_kPa = boardLiveData.CalibrationData.BPMRaw_kPa;
            data.PSupplyRaw_kPa = boardLiveData.CalibrationData.PSupplyRaw_kPa;
            data.VSupplyRaw_kPa = boardLiveData.CalibrationData.VSupplyRaw_kPa;
            data.EPMRaw_kPa = boardLiveData.CalibrationData.EPMRaw_kPa;
            return data;
        }

        /// <summary>
        /// A null parameter string is stored as empty; serialization or storage failures are
        /// swallowed.
        /// </summary>
        public void AddOperationDataCommand(int code, string paras, bool result)
        {
            try
            {
                var input = new OperationCommand();
                input.Code = code;
                input.Parameters = paras ?? string.Empty;
                input.Result = result;
                var op = new OperationData();
                op.Type = OperationDataType.Command;
                op.DateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff");
                op.Data = IXVOTRA.Common.CommonMethod.ProtobufSerialize(input);

                OperationDataManager.Entity.AddOperationData(op);
            }
            catch
            {

            }
        }

        #endregion

        #region Controller pressure range
        /// <summary>
        /// The outputs start at zero. True only when the board returns a config and both limits are
        /// non-zero; a zero limit, a failed read or any exception gives false.
        /// </summary>
        public override bool GetControllerPressureRange(out float lower_KPa_A, out float upper_KPa_A, out byte controlParameter)
        {
            lower_KPa_A = 0;
            upper_KPa_A = 0;
            controlParameter = 0;
            try
            {
                if (Commands.GetControlProductConfig(out GasControlProductConfig pro))
                {
                    if (pro != null && pro.PressureAbility_LowLimit_kPa_Abs != 0 && pro.PressureAbility_HighLimit_kPa_Abs != 0)
                    {
                        lower_KPa_A = pro.PressureAbility_LowLimit_kPa_Abs;
                        upper_KPa_A = pro.PressureAbility_HighLimit_kPa_Abs;
                        controlParameter = pro.ControlParameter;
                        return true;
                    }
                }
                return false;

            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a fresh config carrying only these three values, so its other fields stay at their
        /// defaults; returns the board's answer, or false on an exception.
        /// </summary>
        public override bool SetControllerPressureRange(float lower_KPa_A, float upper_KPa_A, byte controlParameter)
        {
            try
            {
                GasControlProductConfig pro = new GasControlProductConfig();
                pro.PressureAbility_LowLimit_kPa_Abs = lower_KPa_A;
                pro.PressureAbility_HighLimit_kPa_Abs = upper_KPa_A;
                pro.ControlParameter = controlParameter;
                return Commands.SetControlProductConfig(pro);
            }
            catch (Exception )
            {
                return false;
            }
        }
        #endregion
    }
}
