/*
 * Drives a liquid pressure controller board through a lazily created singleton that owns the board
 * link, four proxied pressure modules and two worker threads. The poll thread requests one
 * live-data type per cycle, sending expander bits from DRV1 with each request, and hands each
 * sample to the processing thread through _InternalLiveData and _RunningWaitEvent. The processing
 * thread filters the sample, follows module online changes, expander steps and module switches,
 * derives the filtered, tared, height-corrected and final pressures, and raises the update events.
 * Longer procedures such as accumulator checks, piston position reset, liquid suction and valve
 * cleaning run as control tasks that command the board, poll Livedata and stop when a wait handle
 * is signalled. Initialize reads the first sample and brings the modules online; StartDaemon
 * starts both threads and StopDaemon ends them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.OperationDataModel;
using IXVOTRA.Common.OperationDataModel.Liquid;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.DataCenter;
using IXVOTRA.OperatingData;
using IXVOTRA.Platform;
using Obdalio.Business;
using Obdalio.Business.Methods;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.PressureModule.Commands;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Log;
using Obdalio.Protocols.Ascii;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// The constructor is private and the class is reached through Instance, so one object owns the
    /// board link, the pressure modules and both worker threads; Commands is static and shared by
    /// any code that uses it directly.
    /// </summary>
    public class LiquidControlBoard : ControlBoard
    {
        #region 字段

        /// <summary>
        /// Every AsciiWithCppiProxyDispatcher built here, in the constructor and in both online
        /// handlers, gets this same function code together with CommClient and the value 1, so all
        /// module traffic goes over the board link and the modules are told apart only by the proxy
        /// byte given to PMCommParams.
        /// </summary>
        protected static ushort InnerPressureModuleProxyFunCode = 0x15;

        /// <summary>
        /// NaN is the "not yet measured" marker: IsAccumulatorCheckRequired returns true for it,
        /// and the range properties below return false because every comparison with NaN is false.
        /// </summary>
        double _AccumulatorPressure_kPa = double.NaN;
        /// <summary>
        /// 当前蓄能器压力
        /// </summary>
        public double AccumulatorPressure_kPa
        {
            get
            {
                return _AccumulatorPressure_kPa;
            }
            private set
            {
                // The value and timestamp are written on the caller's thread; saving and raising
                // OnAccumulatorPressureUpdatingEvent happen later on a thread-pool task. That task
                // reads AccumulatorPressure_UpdateDatetime and _AccumulatorPressure_kPa when it
                // runs, not when it is queued, so a value or timestamp assigned right afterwards
                // may be what gets saved and raised, and two quick updates may complete in either
                // order.
                _AccumulatorPressure_kPa = value;
                AccumulatorPressure_UpdateDatetime = DateTime.Now;
                Task.Run(() =>
                {
                    // 保存蓄能器数据
                    DataManager.WriteAccumulatorData(value, AccumulatorPressure_UpdateDatetime);
                    OnAccumulatorPressureUpdatingEvent?.Invoke(_AccumulatorPressure_kPa);
                });
            }
        }
        /// <summary>
        /// 蓄能器压力是否在工作范围
        /// </summary>
        public bool AccumulatorPressureInWorkRange
        {
            get 
            {
                // Both limits are inclusive: with a working range of 1000..3000 kPa, readings of
                // 1000 and 3000 pass and 3000.1 fails. NaN fails, so an unmeasured accumulator is
                // never reported as in range.
                return AccumulatorPressure_kPa >= LiquidFeature.Accumulator_Working_LowLimitkPa && AccumulatorPressure_kPa <= LiquidFeature.Accumulator_Working_HighLimitkPa;
            }
        }
        /// <summary>
        /// 当前蓄能器压力是否在打气范围
        /// </summary>
        public bool AccumulatorInInflationRange
        {
            get 
            {
                // Same inclusive test against the inflating limits, which are separate settings
                // from the working limits; NaN fails here too.
                return AccumulatorPressure_kPa >= LiquidFeature.Accumulator_Inflating_LowLimitkPa && AccumulatorPressure_kPa <= LiquidFeature.Accumulator_Inflating_HighLimitkPa;
            }
        }
        /// <summary>
        /// 蓄能器压力是否低于工作范围
        /// </summary>
        public bool Accumulator_Working_PressureIsTooLow
        {
            get
            {
                // Only the low side is tested, and NaN compares false, so an unmeasured
                // accumulator is not flagged as too low; callers that must know whether a value
                // exists use IsAccumulatorCheckRequired.
                return AccumulatorPressure_kPa < LiquidFeature.Accumulator_Working_LowLimitkPa;
            }
        }
        /// <summary>
        /// 蓄能器压力更新时间
        /// </summary>
        public DateTime AccumulatorPressure_UpdateDatetime { get; private set; }
        /// <summary>
        /// 蓄能器是否需要重新检测
        /// </summary>
        public bool IsAccumulatorCheckRequired
        {
            get
            {
                // A NaN reading means no check has stored a value yet, so a check is always
                // requested.
                if (double.IsNaN(AccumulatorPressure_kPa)) //未检测蓄能器
                    return true;
                else
                {
                    if (Feature != null)
                    {
                        // 不在工作范围
                        if (AccumulatorPressure_kPa < LiquidFeature.Accumulator_Working_LowLimitkPa || AccumulatorPressure_kPa > LiquidFeature.Accumulator_Working_HighLimitkPa)
                        {
                            // A stored reading outside the working range returns false, so the age
                            // test below never schedules a recheck for it; only in-range readings
                            // become due by age.
                            return false;
                        }
                        // 检测时间超过设定的间隔
                        if ((DateTime.Now - AccumulatorPressure_UpdateDatetime).TotalHours >= LiquidFeature.Accumulator_Checking_TimeIntervalHours)
                        {
                            // Age is measured from AccumulatorPressure_UpdateDatetime: with an
                            // interval of 24 hours, an in-range reading stored 25 hours ago makes
                            // this true, one stored 23 hours ago does not.
                            return true;
                        }
                    }
                    return false;
                }
            }
        }
        /// <summary>
        /// 蓄能器压力更新事件
        /// </summary>
        public event Action<double> OnAccumulatorPressureUpdatingEvent = null;

        /// <summary>
        /// Starts as a default feature object so the properties above can be read before
        /// SetFeature; SetFeature replaces it with one built from the firmware and hardware
        /// versions, and Feature returns this same object.
        /// </summary>
        public LiquidControlBoardFeature LiquidFeature { get; private set; } = new LiquidControlBoardFeature();
        public override IControlCommands ControlCommands { get { return Commands; } }
        public override ControlBoardFeature Feature { get => LiquidFeature; }
        public override bool IsLiquidControl { get => true; }
        public override ILiveData BoardLiveData => this.Livedata;
        /// <summary>
        /// 当前控制压力类型
        /// </summary>
        public override PressureType PressureType => this.Livedata.CtrllingPressureType;
        /// <summary>
        /// 设置的控制压力类型
        /// </summary>
        public override PressureType PressureTypeFromControlSettingParams => this.ControlSettingParams.PressureType;

        /// <summary>
        /// Target length of one poll cycle; OnCommunicating subtracts the time a request took, so
        /// with 100 ms and a 30 ms request it waits 70 ms, and a request taking 130 ms leaves no
        /// wait at all.
        /// </summary>
        int _CommunicationIntervalMilliseconds = 100;

        /// <summary>
        /// Lazy creates the command object on first use of Commands, after CommClient exists;
        /// because it is static, every caller shares one LiquidControlCommands, including its
        /// LastExecutCtrlStatus.
        /// </summary>
        static Lazy<LiquidControlCommands> _LazyCommands = new Lazy<LiquidControlCommands>(() => new LiquidControlCommands(CommClient, 1));
        /// <summary>
        /// 控制器控制命令
        /// </summary>
        public static LiquidControlCommands Commands { get => _LazyCommands.Value; }
        /// <summary>
        /// 控制板单例
        /// </summary>
        public static LiquidControlBoard Instance { get => _Instance.Value; }
        /// <summary>
        /// 使用模式改变线程同步对象
        /// </summary>
        Mutex _ControllingModuleChangeMutex = new Mutex(false);
        /// <summary>
        /// 要转换到某个量程功能项
        /// </summary>
        PressureFunctionalItem _ChangeToThePressureFunctionalItem = null;

        /// <summary>
        /// Manual-reset gate that OnCommunicating waits on at the end of each cycle. Reset by
        /// SuspendDaemon and on a detected connection break, it holds the poller until
        /// ResumeDaemon, StartDaemon or StopDaemon sets it again.
        /// </summary>
        ManualResetEvent _SuspendEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto-reset event used as a cancellable sleep between polls; StopDaemon and StartDaemon
        /// set it so a waiting poller wakes at once instead of after the full interval.
        /// </summary>
        AutoResetEvent _CommunicatingIntervalEvent = new AutoResetEvent(false);
        Thread _CommunicatingThread = null;
        /// <summary>
        /// Read by the poll loop at the top of each cycle; StopDaemon sets it and StartDaemon
        /// clears it.
        /// </summary>
        bool _IsExitCommunicatingThreadFlag = false;
        /// <summary>
        /// Set after every accepted sample, by the poller and by SetInternalLiveData, to wake
        /// OnRunning. Being auto-reset, several sets before OnRunning waits again collapse into one
        /// pass, which processes whatever _InternalLiveData holds at that moment.
        /// </summary>
        AutoResetEvent _RunningWaitEvent = new AutoResetEvent(false);
        Thread _RunningThread = null;
        /// <summary>
        /// Exit flag for OnRunning, checked only after a full processing pass, which is why
        /// StopDaemon also sets _RunningWaitEvent.
        /// </summary>
        bool _IsExitRunningThreadFlag = false;

        /// <summary>
        /// Last sample processed by OnRunning. The online-status handlers receive this field by
        /// ref, so they read and may change it directly without going through the Livedata setter.
        /// </summary>
        LiquidBoardLiveData _Livedata = default(LiquidBoardLiveData);
        /// <summary>
        /// Latest sample handed over for processing, written by the poll thread or by
        /// SetInternalLiveData and read by OnRunning after _RunningWaitEvent fires; the most recent
        /// writer wins.
        /// </summary>
        LiquidBoardLiveData _InternalLiveData;
        /// <summary>
        /// Run by OnRunning on every fifth pass with this board as its argument.
        /// </summary>
        LiquidBoardLiveDiagnosis _BoardLiveDiagnosis = new LiquidBoardLiveDiagnosis();

        /// <summary>
        /// Lazy's default mode lets only one thread run the factory, so the private constructor
        /// runs once even if Instance is first read from several threads.
        /// </summary>
        readonly static Lazy<LiquidControlBoard> _Instance = new Lazy<LiquidControlBoard>(() => new LiquidControlBoard());

        /// <summary>
        /// The atmosphere reference module stays outside _InternalModules and _ExternalModules; it
        /// is only added to _TelveriaPressureModules, so it takes part in statistics and filtering,
        /// and this class never adds it to the controllable modules.
        /// </summary>
        TelveriaPressureModule _ATMRefModule = new TelveriaPressureModule("ATM", false, null);

        /// <summary>
        /// 阻尼干扰目标压力值(阻尼时目标压力值)
        /// </summary>
        public double PV_kPaBeforeExpander = double.NaN;
        /// <summary>
        /// 阻尼之前的命令
        /// </summary>
        private ControllerRunningStatus _CtrlStatusBeforeExpander = (ControllerRunningStatus)(-1);
        /// <summary>
        /// 阻尼指令是否已经开始执行
        /// </summary>
        bool _ExpanderRestIsStart = false;
        /// <summary>
        /// Fraction of a module's full-scale span used as the MaxDelta threshold in
        /// PMFilterProcessedValue: a span of 7000 kPa gives 7000 × 0.0005 = 3.5 kPa.
        /// </summary>
        double pmFilterPerFS = 0.0005;

        /// <summary>
        /// 仪表输出是否暂停
        /// </summary>
        public bool IsBoardStopOutput { get; set; } = false;

        /// <summary>
        /// Debounced DRV1 state reported to the board by GetExpanderInfo; ExpanderStateFilterTimes
        /// counts consecutive off readings while the debounced state is still on.
        /// </summary>
        public bool ExpanderState = false;
        private int ExpanderStateFilterTimes = 0;

        /// <summary>
        /// 控制器控制设置参数
        /// </summary>
        LiquidControlSettingParameters _ControlSettingParams = LiquidControlSettingParameters.Empty;
        #endregion

        #region 构造函数
        /// <summary>
        /// The order of the Add calls matters: IPMH must be _InternalModules[0] and IPML [1],
        /// because the IPMH and IPML properties, the board's module index and OnRunning's status
        /// array all use those positions. Each module gets its own dispatcher over the shared
        /// CommClient and is told apart by its proxy byte: 0x81, 0x82, 0x83 and 0x85.
        /// </summary>
        LiquidControlBoard()
            : base()
        {
            #region 内部压力模块初始化
            //内部压力模块1
            TelveriaPressureModule interalPressureModuleHigh = new TelveriaPressureModule("IPMH", true, new PressureModuleOption(AutoRangeType.OneChannel, PressureRangeLimitType.Pabs));
            interalPressureModuleHigh.SetCommParams(new PMCommParams(
            new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
            (byte)0x81, true));
            interalPressureModuleHigh.SetCommands(new TelveriaPressureModuleCommands(interalPressureModuleHigh.Feature,interalPressureModuleHigh.PMCommParams));
            _InternalModules.Add(interalPressureModuleHigh);

            //内部压力模块2
            TelveriaPressureModule interalPressureModuleLow = new TelveriaPressureModule("IPML", true, new PressureModuleOption(AutoRangeType.OneChannel, PressureRangeLimitType.Pabs));
            interalPressureModuleLow.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
                (byte)0x82, true));
            interalPressureModuleLow.SetCommands(new TelveriaPressureModuleCommands(interalPressureModuleLow.Feature, interalPressureModuleLow.PMCommParams));
            _InternalModules.Add(interalPressureModuleLow);

            //外部压力模块
            TelveriaPressureModule externalPressureModule = new TelveriaPressureModule("EPM", false, new PressureModuleOption(AutoRangeType.OneChannel, PressureRangeLimitType.Pabs));
            externalPressureModule.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
                (byte)0x83, true));
            externalPressureModule.SetCommands(new TelveriaPressureModuleCommands(externalPressureModule.Feature, externalPressureModule.PMCommParams));
            _ExternalModules.Add(externalPressureModule);

            _ATMRefModule.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
                (byte)0x85, true));
            _ATMRefModule.SetCommands(new TelveriaPressureModuleCommands(_ATMRefModule.Feature, _ATMRefModule.PMCommParams));

            // All four modules, the atmosphere reference included, go into this list, which
            // OnRunning walks to add or clear statistic samples.
            _TelveriaPressureModules.Add(interalPressureModuleHigh);
            _TelveriaPressureModules.Add(interalPressureModuleLow);
            _TelveriaPressureModules.Add(externalPressureModule);
            _TelveriaPressureModules.Add(_ATMRefModule);
            #endregion

            // Filters start unconfigured; PMFilterProcessedValue gives each one its MaxDelta
            // threshold once the matching module is online and the filter is enabled.
            InitializePMFilterDic();
        }

        private void InitializePMFilterDic()
        {
            // Six filter slots are created; PMFilterProcessedValue reads the controlling-module,
            // IPMH, EXT and ATM entries. Dictionary.Add throws on a duplicate key, so each type
            // appears exactly once.
            PMFilterDic = new Dictionary<BoardFilterPMType, Filter>();
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_CONTROLING_MODULE, new Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_IPMH, new Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_POSITION, new Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_SUPERCHARGE_FRONT, new Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_EXT, new Filter(null, Unit.Empty));
            PMFilterDic.Add(BoardFilterPMType.PM_FILTER_ATM, new Filter(null, Unit.Empty));
        }

        #endregion

        public LiquidBoardLiveData Livedata
        {
            get => _Livedata;
            private set
            {
                // Besides storing the sample, the setter copies control status, target pressure
                // and execution progress into base-class fields, keeping the base logic in step
                // with each processed sample. Writes to _Livedata by ref skip this copying.
                _Livedata = value;
                this.Status_Original = _Livedata.CtrlStatus;
                this.TargetParams.InternalTargetPressure_kPa_FromLivedata = _Livedata.Target;
                this.ControlExecutingProgress_Original = (int)_Livedata.CtrlExecutingProgress;
            }
        }

        internal LiquidBoardLiveDiagnosis BoardLiveDiagnosis
        {
            get => _BoardLiveDiagnosis;
        }

        public TelveriaPressureModule IPMH
        {
            // Relies on the constructor adding IPMH first; an empty _InternalModules would throw
            // here.
            get => _InternalModules[0];
        }

        public TelveriaPressureModule IPML
        {
            get => _InternalModules[1];
        }

        public override TelveriaPressureModule ATMRefModule
        {
            get => _ATMRefModule;
        }

        RangeSelectionMode _RangeSelectionMode;
        /// <summary>
        /// Setting Manual turns auto range on for every online controllable module. Any other mode
        /// turns auto range off for the controlling module and on for all other controllable
        /// modules, online or not. The new mode is stored only after the channels have been
        /// updated.
        /// </summary>
        public override RangeSelectionMode RangeSelectionMode
        {
            get
            {
                return _RangeSelectionMode;
            }

            set
            {
                if (value == RangeSelectionMode.Manual)
                {
                    foreach (TelveriaPressureModule pm in ControllableModules)
                    {
                        if (pm.IsOnline)
                        {
                            pm.Channel.SetIsAutoRangeEnabled(true);
                        }
                    }
                }
                else
                {
                    foreach (TelveriaPressureModule pm in this.ControllableModules)
                    {
                        if (this.ControllingModule == pm)
                            pm.Channel.SetIsAutoRangeEnabled(false);
                        else
                            pm.Channel.SetIsAutoRangeEnabled(true);
                    }
                }
                _RangeSelectionMode = value;
            }
        }

        /// <summary>
        /// 控制器设置控制设置参数
        /// </summary>
        /// <remarks>控制仪表的控制设置的参数，可以通过协议设置</remarks>
        public LiquidControlSettingParameters ControlSettingParams
        {
            get => _ControlSettingParams;
            private set => _ControlSettingParams = value;
        }

        /// <summary>
        /// The base lookup wins; only when it finds nothing is address 133 checked, which is 0x85,
        /// the proxy byte given to the atmosphere module in the constructor. An offline atmosphere
        /// module or any other address yields null.
        /// </summary>
        public override TelveriaPressureModule GetForwardModule(int address)
        {
            TelveriaPressureModule pm = base.GetForwardModule(address);
            if (pm != null)
            {
                return pm;
            }

            switch (address)
            {
                case 133: // ATM
                    if (this._ATMRefModule.IsOnline)
                        pm = this._ATMRefModule;
                    break;
                default:
                    break;
            }
            return pm;
        }

        #region 内部函数
        /// <summary>
        /// Maps the board's module index to a module: 0 and 1 select internal modules, 2 and above
        /// select external modules at index minus 2. An index past the last external module is
        /// clamped to it: with one external module, index 5 becomes 2 and picks ExternalModules[0].
        /// If an internal index has no module, nothing changes.
        /// </summary>
        void InternalSetCurrentControllingModule(bool isAutoRange, byte ctrlModuleIndex)
        {
            TelveriaPressureModule pm = null;
            if (ctrlModuleIndex < 2)
            {// 内部量程
                if(ctrlModuleIndex < this.InternalModules.Count)
                {
                    pm = this.InternalModules[ctrlModuleIndex];
                }
            }
            else
            {// 外部量程
                if (ctrlModuleIndex >= this.ExternalModules.Count + 2)
                    ctrlModuleIndex = (byte)(this.ExternalModules.Count + 2 - 1);
                pm = this.ExternalModules[ctrlModuleIndex - 2];
            }
            if(pm != null)
            {
                base.ControllingModule = pm;
                // A functional item queued by SetControllingModuleRange is applied once and then
                // cleared; without one, the module's currently selected item becomes the
                // controlling item.
                if (this._ChangeToThePressureFunctionalItem != null)
                {// 如果软件有要求控制的量程，更新到要求控制的量程
                    this.ControllingFunctionItem = this._ChangeToThePressureFunctionalItem;
                    this._ChangeToThePressureFunctionalItem = null;
                }
                else
                {// 未要求控制的量程，则设置当前控制量程的功能项为通信继电器要求选择的功能项
                    this.ControllingFunctionItem = ((PressureModule)this.ControllingModule).Channel.SelectedPressureFunctionalItem;
                }
            }
        }

        /// <summary>
        /// The stored parameters change only after the board accepts them, so ControlSettingParams
        /// holds the last set the board acknowledged; PowerOnPistonPositionReset and
        /// CheckingAccumulatorByHost resend it to undo their temporary changes.
        /// </summary>
        internal bool SetControlSettingParameters(LiquidControlSettingParameters ctrlSettingParams)
        {
            if (Commands.SetControlParameters(ctrlSettingParams))
            {
                ControlSettingParams = ctrlSettingParams;
                return true;
            }
            return false;
        }

        #endregion

        #region IControlBoard接口实现

        /// <summary>
        /// Connects if needed, then requires one Base live-data read; without it Initialize returns
        /// false. A successful read goes through the Livedata setter, so base fields are seeded
        /// before modules are brought online from the sample's status flags. The controlling module
        /// is chosen only if at least one internal module came online, and the atmosphere module is
        /// handled either way.
        /// </summary>
        public override bool Initialize()
        {
            bool success = true;
            if (!CommClient.IsOpen)
            {// 串口尚未打开，则打开
                success = CommClient.Connect();
            }

            if (success) // 打开成功，初始化仪表
            {
                // The serial number and the call's return value are both discarded, so a failure
                // here does not stop initialization.
                string _;
                GetSerialNumber(out _);
                if (Commands.GetLiveData(LiquidBoardLiveDataType.Base, 0, out var internalData))
                {// 获取到数据
                    Livedata = internalData;

                    //初始内部模块
                    bool interalPMSuccess = this.InitializeInternalModules();
                    InitializeATMModule();
                    if (interalPMSuccess)
                    {
                        InternalSetCurrentControllingModule(false, Livedata.CurrentCtrlModuleIndex);
                    }

                    success = true;
                }
                else
                {
                    success = false;
                }
            }

            if (success)
                ConnectionStatus = BoardConnectionStatus.GetLiveDataSuccess;
            return success;
        }

        /// <summary>
        /// Threads are stopped before modules are marked offline, since a running OnRunning pass
        /// re-runs the online handler for any module whose flag differs from the board's. The
        /// atmosphere module is left as it is, and the controllable list is emptied.
        /// </summary>
        public override bool UnInitialize()
        {
            StopDaemon();
            if (_InternalModules?.Count > 0)
            {
                foreach (var item in this.InternalModules)
                {
                    item?.SetModuleStatus(ModuleStatus.Offline);
                }
            }
            if (_ExternalModules?.Count > 0)
            {
                foreach (var item in this.ExternalModules)
                {
                    item?.SetModuleStatus(ModuleStatus.Offline);
                }
            }
            _ControllableModules.Clear();
            return true;
        }

        /// <summary>
        /// Replacing the feature resets the connection status to Disconnect; it becomes
        /// GetLiveDataSuccess again only after Initialize succeeds.
        /// </summary>
        public override void SetFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
        {
            this.ConnectionStatus = BoardConnectionStatus.Disconnect;
            LiquidFeature = new LiquidControlBoardFeature(firmwareVersion,hardwareVersion);
        }

        /// <summary>
        /// Returns false without waiting when a control task runs, the item has no module, or
        /// another thread holds the mutex, since WaitOne(0) does not block. A different module is
        /// requested from the board by index, address minus 0x81: 0x81 gives 0, 0x83 gives 2. The
        /// switch takes effect later, when OnRunning sees the board's new module index and
        /// InternalSetCurrentControllingModule applies the queued item. An item on the current
        /// module only changes ControllingFunctionItem.
        /// </summary>
        public override bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings)
        {
            if (IsControlTaskRunning || (pFuncItem?.Channel?.Module == null))
                return false;
            // 使用模式改变互斥
            if (!this._ControllingModuleChangeMutex.WaitOne(0))
                return false;

            bool result = false;
            if (pFuncItem.Channel.Module != ControllingModule)
            {
                // 发送设定量程给继电器
                if (pFuncItem.Channel.Module is TelveriaPressureModule pm)
                {
                    this._ChangeToThePressureFunctionalItem = pFuncItem;
                    // The item is queued before the command so it is in place if OnRunning sees
                    // the change quickly; if the board rejects the request it is cleared, so a
                    // later board-side change is not given this item.
                    if (Commands.SetControlModuleRange(false, (byte)(pm.PMCommParams.Address - 0x81)))
                    {
                        result = true;
                        // 除ControllingModule外的其他量程必须开启自动量程
                        foreach (TelveriaPressureModule controllableModule in this.ControllableModules)
                        {
                            if (pm == controllableModule)
                                continue;
                            // All other controllable modules are switched to auto range; the
                            // target module's own setting is left alone.
                            controllableModule.Channel.SetIsAutoRangeEnabled(true);
                        }
                    }
                    else
                    {
                        this._ChangeToThePressureFunctionalItem = null;
                    }
                }
            }
            else
            {
                this.ControllingFunctionItem = pFuncItem;
                result = true;
            }
            // A Mutex is owned by the thread that acquired it, so the release must happen on this
            // same thread before returning.
            this._ControllingModuleChangeMutex.ReleaseMutex();
            return result;
        }

        #endregion

        #region IDaemonController接口实现
        /// <summary>
        /// 本轮获取仪表实时数据的时间，单位 mS
        /// </summary>
        public int CommunicationIntervalMilliseconds { get => _CommunicationIntervalMilliseconds; set => _CommunicationIntervalMilliseconds = value; }

        public override bool StartDaemon()
        {
            // When an earlier StopDaemon could not join the poller within 100 ms, its thread
            // object is still set and the exit flag still true; this loop keeps waking it every
            // 100 ms until it ends, so a second poller is never started beside it.
            if (this._IsExitCommunicatingThreadFlag && this._CommunicatingThread != null)
            {
                while (!this._CommunicatingThread.Join(100))
                {
                    this._SuspendEvent.Set();
                    this._CommunicatingIntervalEvent.Set();
                }
                this._CommunicatingThread = null;
            }
            // Clearing the flag and opening the gate also lets a poller left suspended by
            // SuspendDaemon or a connection break continue.
            this._IsExitCommunicatingThreadFlag = false;
            this._SuspendEvent.Set();
            // A thread is created only when none is left running; after StopDaemon the old
            // poller is waited for above.
            if (this._CommunicatingThread == null)
            {
                _CommunicatingThread = new Thread(this.OnCommunicating);
                _CommunicatingThread.IsBackground = true;
                _CommunicatingThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                _CommunicatingThread.Start();
            }

            // The running thread is created only when the field is null; StopDaemon always sets it
            // to null.
            this._IsExitRunningThreadFlag = false;
            if (this._RunningThread == null)
            {
                _RunningThread = new Thread(this.OnRunning);
                _RunningThread.IsBackground = true;
                _RunningThread.Start();
            }
            this.StartControlTaskDaemon();

            // Status is set to Online without checking the link; both threads use Commands and the
            // modules as Initialize left them.
            ConnectionStatus = BoardConnectionStatus.Online;
            return true;
        }

        public override bool StopDaemon()
        {
            // Order: stop the timer and the control-task daemon, set both exit flags, then signal
            // every event the threads may be blocked on, so each wakes, sees its flag and leaves.
            // Each Join waits at most 100 ms; the running thread reference is dropped either way,
            // while the poller reference is kept if it is still alive so StartDaemon can wait for
            // it.
            this.StopPressureChangeCalculatorUpdateTimer();
            this.StopControlTaskDaemon();
            this._IsExitCommunicatingThreadFlag = true;
            this._SuspendEvent.Set();
            this._CommunicatingIntervalEvent.Set();
            this._IsExitRunningThreadFlag = true;
            _RunningWaitEvent.Set(); // 设置IsExitFlag为True后，发送信号激活线程，以退出线程
            _RunningThread?.Join(100);
            _RunningThread = null;
            if (_CommunicatingThread?.Join(100) == true)
                _CommunicatingThread = null;
            return true;
        }

        public override bool SuspendDaemon()
        {
            // Only the gate is closed: the current poll cycle finishes and the poller then blocks
            // on _SuspendEvent, so OnRunning gets no new samples and stays waiting.
            ConnectionStatus = BoardConnectionStatus.Suspend;
            _SuspendEvent.Reset();
            return true;
        }

        public override bool ResumeDaemon()
        {
            _SuspendEvent.Set();
            ConnectionStatus = BoardConnectionStatus.Online;
            return true;
        }
        #endregion

        /// <summary>
        /// 从ControlBoard获取到的实时数据
        /// </summary>
        /// <remarks>
        /// 可以通过该数据获取到控制器的内部数据，不建议使用其他实时数据。建议使用控制器中对应的实时变量
        /// </remarks>
        public LiquidBoardLiveData InternalLiveData
        {
            get
            {
                return this._InternalLiveData;
            }
        }

        /// <summary>
        /// Each cycle requests one live-data type. The counter starts at 0 and is incremented
        /// before use, so the order is Calibration, Voltage, Temperature, Current, CtrlInformation,
        /// Base, then again; Base comes every sixth cycle, about every 600 ms at the default 100
        /// ms. While LiveDataRunningMode is 6 every request is CtrlDataInfo; when the mode changes
        /// the counter goes from 6 to 7, wraps to 0 and Base comes first.
        /// </summary>
        void OnCommunicating()
        {
            int liveDataType = 0; //通讯遍历计数
            LiquidBoardLiveDataType liveDataTypeCmd = LiquidBoardLiveDataType.Base;
            int failTimes = 0;
            while (!this._IsExitCommunicatingThreadFlag)
            {
                var tick = Environment.TickCount64;
                if (this.LiveDataRunningMode == 6)
                {
                    liveDataType = 6;
                }
                else
                {
                    liveDataType++;
                    if (liveDataType > 5)
                    {
                        liveDataType = 0;
                    }
                }

                switch (liveDataType)
                {
                    case 0:
                        liveDataTypeCmd = LiquidBoardLiveDataType.Base;
                        break;
                    case 1:
                        liveDataTypeCmd = LiquidBoardLiveDataType.Calibration;
                        break;
                    case 2:
                        liveDataTypeCmd = LiquidBoardLiveDataType.Voltage;
                        break;
                    case 3:
                        liveDataTypeCmd = LiquidBoardLiveDataType.Temperature;
                        break;
                    case 4:
                        liveDataTypeCmd = LiquidBoardLiveDataType.Current;
                        break;
                    case 5:
                        liveDataTypeCmd = LiquidBoardLiveDataType.CtrlInformation;
                        break;
                    case 6:
                        liveDataTypeCmd = LiquidBoardLiveDataType.CtrlDataInfo;
                        break;
                    default:
                        break;
                }
                // The expander bits are recomputed and sent with every request, so a DRV1 change
                // reaches the board within one cycle.
                byte ExpanderInfo = GetExpanderInfo();

                if (Commands.GetLiveData(liveDataTypeCmd, ExpanderInfo, out var internalData))
                {// 获取到数据
                    failTimes = 0;

                    // When the board reports that it runs the expander, its valve state is
                    // mirrored to DRV1; SetExpanderDRV1IsTurnOn does nothing unless DRV1 is in
                    // Expander mode.
                    if (internalData.ExpanderByCtrlBoard)
                    {
                        SetExpanderDRV1IsTurnOn(internalData.ExpanderValveRuningState);
                    }

                    //阻尼结束了,且阻尼没有发生异常，则执行重置之前的状态
                    if (Livedata.ExpanderStep != 0 && internalData.ExpanderStep == 0 && internalData.ExpanderErrorCode == 0 && !this.ExpanderRestIsStart)
                    {
                        // The test compares the last processed sample with the new raw one, so the
                        // falling edge of ExpanderStep is acted on as soon as it is polled.
                        // OnRunning repeats this check only for samples flagged IsToolTrans; while
                        // ExpanderRestIsStart is set, neither place restores the state.
                        ExpanderExecuteOrReset_Complete();
                    }

                    // The sample is published before the event is set, so OnRunning never wakes
                    // without the new data in place.
                    _InternalLiveData = internalData;

                    _RunningWaitEvent.Set();
                }
                else
                {// 获取失败
                    failTimes++;
                }
                // Five failures in a row trigger a connection check; the counter is reset first,
                // so the next check needs five more failures, and any success in between starts
                // the count over.
                if (failTimes >= 5)
                {// 超时 
                    failTimes = 0;
                    LogHelper.Error("Controller board communication failed count >= 5");

                    // 检查下位机版本，用于判断是否还有连接控制器，避免UI上显示仪表掉线了。
                    if (!CheckConnection(out XVersion ver, out string hversion))
                    {
                        // 仪表通讯断开
                        LogHelper.Error("Controller board is not connected");
                        // With no answer to the version check, polling pauses on the gate until
                        // ResumeDaemon, StartDaemon or StopDaemon opens it; if the version check
                        // answers, polling simply continues.
                        _SuspendEvent.Reset();
                        ConnectionStatus = BoardConnectionStatus.ConnectionBreak;
                    }
                }
                long incMs = Environment.TickCount64 - tick;
                // 如果通讯时间没有到设置的时间，则等待
                int waitMs = CommunicationIntervalMilliseconds - (int)incMs;
                // A negative remainder is clamped to 0, so a slow request starts the next cycle at
                // once; the wait also ends early if StopDaemon or StartDaemon sets the event, and
                // the gate wait follows.
                _CommunicatingIntervalEvent.WaitOne(waitMs < 0 ? 0 : waitMs); // 设置等待下次通讯的时间
                _SuspendEvent.WaitOne();
            }
        }

        /// <summary>
        /// The value lives in Commands.LastExecutCtrlStatus, so the status saved before an expander
        /// step and the command object's last executed status are one shared value; setting one
        /// changes the other.
        /// </summary>
        public ControllerRunningStatus CtrlStatusBeforeExpander
        {
            get
            {
                return Commands.LastExecutCtrlStatus;
            }

            set
            {
                Commands.LastExecutCtrlStatus = value;
            }
        }

        public bool ExpanderRestIsStart
        {
            get
            {
                return _ExpanderRestIsStart;
            }
        }

        /// <summary>
        /// While the flag is true, the falling-edge restore in OnCommunicating and OnRunning is
        /// skipped. Clearing a flag that was set stops the running control task and then either
        /// switches the board to Measure (isMeasure) or restores the status saved before the
        /// expander step; clearing a flag that is already clear only stores false.
        /// </summary>
        public void SetExpanderRestIsStart(bool value,bool isMeasure)
        {
            //如果设置为False,且当前正处于测量状态，则执行重置之前的状态
            //目的是：当阻尼开始的时候，取消了当前的任务，阻尼执行完后没有执行之前命令的处理
            if (value == false && _ExpanderRestIsStart)
            {
                base.StopCurrentControlTask();
                if (isMeasure)
                {
                    Instance.ControlCommands.SetToMeasure(true);
                }
                else{
                    ExpanderExecuteOrReset_Complete();
                }
            }
            _ExpanderRestIsStart = value;
        }

        /// <summary>
        /// Restores the board to the status saved before the expander step: Purge is resent as
        /// Purge; Control first resends the target from TargetParams and then switches to Control,
        /// so the board controls toward the current setting; anything else, Measure included, ends
        /// in Measure.
        /// </summary>
        void ExpanderExecuteOrReset_Complete()
        {
            if (CtrlStatusBeforeExpander == ControllerRunningStatus.Purge)
            {
                Commands.SetControlStatus(ControllerRunningStatus.Purge, true);
            }
            else if (CtrlStatusBeforeExpander == ControllerRunningStatus.Control)
            {
                Commands.SetTargetPressure((float)TargetParams.TargetSettings.InternalTargetPressure_kPa);
                Commands.SetControlStatus(ControllerRunningStatus.Control, true);
            }
            else
            {
                Commands.SetControlStatus(ControllerRunningStatus.Measure, true);
            }
        }

        void OnRunning()
        {
            // The external-module option is read once when the thread starts; a configuration
            // change takes effect only after the daemon is restarted.
            bool isExternalPMEnabled = MfrConfigManager.GetProductFeatureConfig().Const850Config.IsExternalPMEnabled;
            int delay = 100;
            ulong counter = 0;
            StartPressureChangeCalculatorUpdateTimer();
            PressureFunctionalItem controllingFunctionalItem = null;
            while (!this._IsExitRunningThreadFlag)
            {
                // Blocks until a sample arrives; the sample is then filtered only when
                // PMFilterEnable is on. After StopDaemon sets the event, one more full pass runs
                // on the last sample before the exit flag is checked.
                _RunningWaitEvent.WaitOne();
                // 滤波
                LiquidBoardLiveData newLivedata = PMFilterEnable ? PMFilterProcessedValue(_InternalLiveData) : _InternalLiveData;
                bool isCtrlingModuleChanged = false;
                bool isControlStatusChanged = false;
                bool isAtmRefChanged = false;
                // Change flags are computed against the previous processed sample before Livedata
                // is replaced, since after the replacement every comparison would be equal.
                if (Livedata.AtmReferenceValue != newLivedata.AtmReferenceValue)
                    isAtmRefChanged = true;
                if (Livedata.CtrlStatus != newLivedata.CtrlStatus)
                    isControlStatusChanged = true;
                if (Livedata.IsCtrlModuleChanging != newLivedata.IsCtrlModuleChanging ||
                    Livedata.CurrentCtrlModuleIndex != newLivedata.CurrentCtrlModuleIndex)
                    isCtrlingModuleChanged = true;

                // Follows the live pressure only while no expander step runs; during a step it
                // keeps the last value from before the step, which is what the IPMH channel shows
                // while the step lasts.
                if (newLivedata.ExpanderStep == 0)
                {
                    this.PV_kPaBeforeExpander = newLivedata.Pressure;
                }

                // Samples from SetInternalLiveData carry IsToolTrans; only they drive DRV1
                // directly here and record the status to restore after an expander step.
                if (newLivedata.IsToolTrans)
                {
                    //开关控制
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(newLivedata.ExpanderValveRuningState);
                    //阻尼开始
                    if (newLivedata.ExpanderStep != 0 && Livedata.ExpanderStep == 0)
                    {
                        //阻尼计算PV之前一个状态后者是当前测量状态
                        if (Livedata.CtrlStatus != ControllerRunningStatus.Purge &&
                            Livedata.CtrlStatus != ControllerRunningStatus.Control
                            )
                        {
                            // On the rising edge of ExpanderStep, when the board was in Purge or
                            // Control the last executed status is kept; otherwise the last
                            // executed status is kept only if it is Purge or Control, and Control
                            // is used in every other case. E.g. board in Measure with last status
                            // Purge gives Purge; board in Measure with last status Measure gives
                            // Control.
                            if(Commands.LastExecutCtrlStatus != ControllerRunningStatus.Purge &&
                                Commands.LastExecutCtrlStatus != ControllerRunningStatus.Control)
                            {
                                //如果上次数据是测量状态，
                                //取的值是Control的原因:先前设计是想取control状态，但是如果连续发送阻尼指令，会取不到正确的值
                                CtrlStatusBeforeExpander = ControllerRunningStatus.Control;
                            }
                            else
                            {
                                CtrlStatusBeforeExpander = Commands.LastExecutCtrlStatus;
                            }

                        }
                        else
                        {
                            CtrlStatusBeforeExpander = Commands.LastExecutCtrlStatus;
                        }
                    }

                    //阻尼结束了,且阻尼没有发生异常，则执行重置之前的状态
                    if (Livedata.ExpanderStep != 0 && newLivedata.ExpanderStep == 0 && newLivedata.ExpanderErrorCode == 0 && !this.ExpanderRestIsStart)
                    {
                        ExpanderExecuteOrReset_Complete();
                    }
                }

                // Replaced here so everything below, including the module handlers given _Livedata
                // by ref, works on the new sample and the base fields are updated through the
                // setter.
                this.Livedata = newLivedata;
                // 开关量状态更新
                if (UpdateSwitchStatus(Livedata.SwitchTestSignalLevel))
                {
                    // Recorded only when UpdateSwitchStatus reports a change of the switch signal
                    // level, followed by the switch prompt sound.
                    UpdateSwitchActionData(ControllingFunctionItem, SwitchStatus, Livedata.SwitchingValueType, Livedata.SwitchActionValue, Livedata.CtrllingPressureType);
                    SoundManager.SwitchActionPrompt();
                }
                // 控制模块改变
                if (isCtrlingModuleChanged
                    || !this.ControllingModule.IsOnline)
                {
                    // Entered on any change of the board's module index or changing flag, and on
                    // every pass while the controlling module is offline. While the board reports
                    // a change in progress only the changing event is raised with false; once it
                    // has finished, the new index is applied and the event is raised with true.
                    if (this.Livedata.IsCtrlModuleChanging)
                    {
                        TriggerOnControlModuleChangingEvent(false);
                    }
                    else
                    {
                        this.InternalSetCurrentControllingModule(Livedata.IsCtrlModuleAuto, Livedata.CurrentCtrlModuleIndex);
                        TriggerOnControlModuleChangingEvent(true);
                    }
                }

                // 内部大气压模块状态获取
                bool atmreStatue = Livedata.HighBarmometerOnline;
                // When the atmosphere module's online state matches the sample, its channel gets
                // the board's Atmosphere value as Pabs in kPa; a mismatch runs the online/offline
                // handler instead.
                if (atmreStatue == _ATMRefModule.IsOnline)
                {// 未改变
                    if (_ATMRefModule.IsOnline)
                    {
                        _ATMRefModule.Channel.SetProcessValues(PressureType.Pabs, PressureUnit.kPa, Livedata.Atmosphere);
                    }
                }
                else
                {// 发生改变，更新内部大气压模块到控制器
                    OnATMModuleOnlineStatusChanging(_ATMRefModule, atmreStatue, ref _Livedata);
                }

                // 内部压力模块状态获取
                bool[] internalsStatues = new bool[] { Livedata.IPMHOnline, Livedata.IPMLOnline };
                // Index 0 is IPMH and 1 is IPML, matching _InternalModules. A module whose state
                // is unchanged and that is online but not controlling gets fresh atmosphere, the
                // controller's pressure type and new values; the controlling module is fed further
                // below. A changed state runs the handler with proxy byte 0x81 or 0x82, as in the
                // constructor.
                for (int i = 0; i < internalsStatues.Length; i++)
                {
                    TelveriaPressureModule pm = _InternalModules[i];
                    if (internalsStatues[i] == pm.IsOnline)
                    {// 未改变
                        if (pm.IsOnline && pm != ControllingModule)
                        {
                            PressureChannel chnl = pm.Channel;
                            UpdateAtmosphere(pm); // 先更新大气压值                            

                            PressureFunctionalItem fi = chnl.SelectedPressureFunctionalItem;
                            if (Livedata.CtrllingPressureType != fi.PType)
                            {// 控制器的量程改变
                                chnl.SetParameters(Livedata.CtrllingPressureType, fi.PUnit, fi.Digits);
                            }
                            if( i == 0)
                            {
                                // IPMH gets both the board's IPMH value in its inner pressure type
                                // and the raw calibration value; IPML, below, gets only its raw
                                // calibration value.
                                pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.IPMH_kPa_InnerPType, Livedata.CalibrationData.IPMHRaw_kPa);
                            }
                            else
                            {
                                pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.CalibrationData.IPMLRaw_kPa);
                            }
                        }
                    }
                    else
                    {
                        OnControlModuleOnlineStatusChanging(pm, true, internalsStatues[i], ref _Livedata, (byte)(i == 0 ? 0x81 : 0x82));
                    }
                }

                // 外部压力模块状态获取
                // 判断外部模块是否存在
                if (this._ExternalModules.Count == 1 & isExternalPMEnabled)
                {
                    // Only the single external module is tracked, and only when the product
                    // configuration enables external modules; proxy byte 0x83 matches the
                    // constructor.
                    TelveriaPressureModule pm = _ExternalModules[0];
                    if (Livedata.EPMAOnline == pm.IsOnline)
                    {// 未改变
                        if (pm.IsOnline && pm != ControllingModule)
                        {
                            PressureChannel chnl = pm.Channel;

                            UpdateAtmosphere(pm); // 先更新大气压值                            

                            PressureFunctionalItem fi = chnl.SelectedPressureFunctionalItem;
                            // 更新控制器的控制器压力类型（Pabs或Pg）
                            if (Livedata.CtrllingPressureType != fi.PType)
                            {// 控制器的量程改变
                                chnl.SetParameters(Livedata.CtrllingPressureType, fi.PUnit, fi.Digits);
                            }
                            chnl.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.ExtAPressure);
                        }
                    }
                    else
                    {// 发生改变，更新内部模块到控制器
                        OnControlModuleOnlineStatusChanging(pm, false, Livedata.EPMAOnline, ref _Livedata, (byte)0x83);
                    }
                }

                // 更新控制表的量程功能项
                if (this.ControllingModule.IsOnline)
                {
                    // The controlling module is updated on every pass while online: atmosphere
                    // first, then pressure-type alignment, then values, so the channel's derived
                    // variables are computed with the current atmosphere and type.
                    PressureChannel chnl = ControllingModule.Channel;

                    UpdateAtmosphere(this.ControllingModule);
                    PressureFunctionalItem fi = chnl.SelectedPressureFunctionalItem;
                    // 更新控制器的控制器压力类型（Pabs或Pg）
                    if (Livedata.CtrllingPressureType != fi.PType)
                    {// 控制器的量程改变
                        chnl.SetParameters(Livedata.CtrllingPressureType, fi.PUnit, fi.Digits);
                    }
                    //阻尼时传入之前的值
                    if (Livedata.ExpanderStep != 0 && ControllingModule == InternalModules[0])//IPMH模块阻尼
                    {
                        // During an expander step the IPMH channel is given the frozen pre-step
                        // pressure while its raw value still follows the board.
                        chnl.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, this.PV_kPaBeforeExpander, Livedata.CurrentCtrlModulePressureRaw);
                    }
                    else
                    {
                        chnl.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.Pressure, Livedata.CurrentCtrlModulePressureRaw);
                    }

                    
                    // The local starts as null, so the first online pass always raises the changed
                    // event; later passes raise it only when the selected item object changes.
                    if (controllingFunctionalItem != chnl.SelectedPressureFunctionalItem)
                    {
                        TriggerOnControllingFunctionItemChangedEvent(chnl.SelectedPressureFunctionalItem);
                        controllingFunctionalItem = chnl.SelectedPressureFunctionalItem;
                    }
                    // 如果有使用到滤波则使用滤波的值，值计算在SetProcessValues内部完毕，不用自己计算
                    if (chnl.VarMgr["Filtered"] is TPressureVar fileterdValue)
                        FilteredPressure_kPa = fileterdValue.Value_kPa;
                    else
                        FilteredPressure_kPa = Livedata.Pressure;
                    // 如果有使用Tare则使用Tare的值
                    if (chnl.VarMgr["Tared"] is TPressureVar tareValue)
                        TaredPressure_kPa = tareValue.Value_kPa;
                    else
                        TaredPressure_kPa = FilteredPressure_kPa;
                    // 如果有使用Height则使用Height的值
                    if (chnl.VarMgr["HeightCorrect"] is TPressureVar heightValue)
                        HeightCorrectedPressure_kPa = heightValue.Value_kPa;
                    else
                        HeightCorrectedPressure_kPa = TaredPressure_kPa;
                    // Each stage falls back to the one before: with no Filtered, Tared or
                    // HeightCorrect variable and no PV, all of them and FinalPressure_kPa equal
                    // Livedata.Pressure. The gauge value subtracts atmosphere only for Pabs: 201.3
                    // kPa absolute with 101.3 kPa atmosphere gives 100 kPa.
                    if (chnl.VarMgr.Ref.PV is TPressureVar finalValue)
                        FinalPressure_kPa = finalValue.Value_kPa;
                    else
                        FinalPressure_kPa = HeightCorrectedPressure_kPa;
                    // 将当前压力值转化成G值
                    FilteredPressure_kPa_G = Livedata.CtrllingPressureType == PressureType.Pabs ? FilteredPressure_kPa - Livedata.Atmosphere : FilteredPressure_kPa;
                }
                else
                {
                    // With the controlling module offline, the chain is set straight from
                    // Livedata.Pressure; FinalPressure_kPa and FilteredPressure_kPa_G keep the
                    // values from the last online pass.
                    double pMcv = HeightCorrectedPressure_kPa = FilteredPressure_kPa = Livedata.Pressure;
                    TaredPressure_kPa = pMcv;
                    FilteredPressure_kPa = pMcv;
                }


                // 传递设备状态值
                if (isControlStatusChanged)
                {
                    // Raised after Livedata and the derived pressures are updated, so handlers
                    // reading them see the new sample.
                    TriggerOnControllingStatusChangedEvent(newLivedata.CtrlStatus);
                }
                // 每个模块处理
                // 压力变化判断
                // 判断稳定
                foreach (TelveriaPressureModule pm in this.TelveriaPressureModules)
                {
                    // Online modules add one sample from their SensorTrimmed_InnerTypeAndUnit
                    // variable, null when it is absent; an offline module has its samples cleared,
                    // so its statistics restart when it comes back.
                    if (pm?.IsOnline == true)
                    {
                        PMValueStatisticalDataMgr.AddSample(pm,(pm?.Channel?.SelectedPressureFunctionalItem.VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TPressureVar)?.Value_kPa);
                    }
                    else if (pm != null)
                    {
                        PMValueStatisticalDataMgr.ClearSample(pm);
                    }
                }
                ControllingStability.Execute(this.FinalPressure_kPa); //稳定性用处理过后的压力
                VentingStability.Execute(FilteredPressure_kPa_G); //稳定性用   去阻尼后的压力
                ZeroSharedStability.SetValue(FilteredPressure_kPa); //清零操作，采集所有压值里最窄的，所以用原始的
                // 处理事件
                OnStabilizing();
                OnAutoZeroing();
                OnFrontDoorDamping(Livedata.IsFrontDoorOpened);
                // 诊断
                if (counter % 5 == 0) // 500ms调用一次诊断，以免CPU一直处于满载状态
                    this.BoardLiveDiagnosis.Execute(this);

                // 传送实时命令
                OnLivedataUpdating?.Invoke(this);

                // Counted after use, so the first pass (counter 0) runs diagnostics; with one pass
                // per 100 ms sample, every fifth pass is about 500 ms.
                counter++;
            }
        }

        /// <summary>
        /// Going online: new comm parameters with the given proxy byte, auto range on, zero and
        /// measuring-rate methods registered, then initialization. If initialization fails the
        /// module stays offline, so the next OnRunning pass sees the same mismatch and tries again.
        /// Going offline: a controlling module in Control first drops the board to Measure, then
        /// the module is marked offline, removed from the controllable list and uninitialized. The
        /// status event is raised in every case, a failed initialization included.
        /// </summary>
        void OnControlModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isInternalModule, bool isToOnline, ref LiquidBoardLiveData liveData, byte proxyAddress)
        {
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(
                    new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
                    proxyAddress, true));
                pm.Channel.SetIsAutoRangeEnabled(true);
                pm.Channel.MethodMgr.Register<IZeroMethod>(pm);
                pm.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(pm);

                if (isInternalModule)
                {
                    // Internal modules are initialized through ExecuteFunc with 3 and 100,
                    // external ones below with 1 and 500; only after success are sounds attached
                    // and the module marked online.
                    if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();

                        pm.Sounds = new BusinessSounds(
                            SoundManager.StartOverRangeAlarm,
                            SoundManager.StopOverRangeAlarm,
                            SoundManager.OnlinePrompt,
                            SoundManager.OfflinePrompt,
                            null,
                            null);
                        // Among internal modules only the one at proxy byte 0x81, IPMH, joins the
                        // controllable list here; IPML comes online without becoming controllable.
                        pm.SetModuleStatus(ModuleStatus.Online);

                        //如果是IPH模块恢复在线
                        if (pm.PMCommParams.Address == (byte)0x81)
                            AddControlableModule(pm);
                    }
                }
                else
                {
                    if (CppiCommands.ExecuteFunc(1, 500, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();

                        pm.Sounds = new BusinessSounds(
                            SoundManager.StartOverRangeAlarm,
                            SoundManager.StopOverRangeAlarm,
                            SoundManager.OnlinePrompt,
                            SoundManager.OfflinePrompt,
                            null,
                            null);

                        // The external module gets its first value at once from the sample and
                        // joins the controllable list only if its software version passes
                        // IsPressureModuleControlableByVersion.
                        pm.SetModuleStatus(ModuleStatus.Online);
                        // 设置压力
                        pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, liveData.ExtAPressure);
                        if (BaseController.IsPressureModuleControlableByVersion(pm.SWVersion))
                        {
                            AddControlableModule(pm);
                        }
                    }
                }
            }
            else
            {
                // Dropping to Measure before marking the module offline keeps the board from
                // staying in Control on a module the host no longer tracks.
                if(ControllingModule==pm && this.Status==ControllerRunningStatus.Control)
                    SetMeasure(true);
                pm.SetModuleStatus(ModuleStatus.Offline);
                RemoveControlableModule(pm);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            TriggerOnPressureModuleStatusChangedEvent(pm, isInternalModule, isToOnline);
        }

        /// <summary>
        /// Same flow as for pressure modules, always with proxy byte 0x85 and never touching the
        /// controllable list. Going offline drops the board to Measure only when it is controlling
        /// in Pabs and is in Control.
        /// </summary>
        void OnATMModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isToOnline, ref LiquidBoardLiveData liveData)
        {
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(
                     new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), //上层数据链路层处理Cppi数据
                     (byte)0x85, true));
                pm.Channel.MethodMgr.Register<IZeroMethod>(pm);
                pm.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(pm);
                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                {
                    SoundManager.OnlinePrompt();

                    pm.Sounds = new BusinessSounds(
                        SoundManager.StartOverRangeAlarm,
                        SoundManager.StopOverRangeAlarm,
                        SoundManager.OnlinePrompt,
                        SoundManager.OfflinePrompt,
                        null,
                        null);
                    pm.SetModuleStatus(ModuleStatus.Online);
                }
            }
            else
            {
                if (PressureType == PressureType.Pabs && this.Status == ControllerRunningStatus.Control) SetMeasure(true);
                pm.SetModuleStatus(ModuleStatus.Offline);

                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            TriggerOnATMModuleStatusChangedEvent(pm, isToOnline);
        }

        #region 自定义函数

        /// <summary>
        /// 设置内部压力模块数据
        /// </summary>
        /// <param name="data"></param>
        public bool SetInternalLiveData(byte[] data)
        {
            // An external telegram is accepted only if its status is ok and its block parses;
            // otherwise nothing changes and false is returned. The accepted sample is flagged
            // IsToolTrans so OnRunning runs its DRV1 and expander-tracking branch for it, then it
            // replaces _InternalLiveData and wakes OnRunning; the next poller sample overwrites it
            // in turn.
            bool success = false;
            var test = data.ToList();
            iCppiTelegram telegram = new iCppiTelegram(data.ToList(), (UInt16)517);
            if (iCppiTelegram.IsStatusOk(telegram))
            {
                if (LiquidBoardLiveData.TryParse(telegram.Block, out var internalData))
                {
                    internalData.IsToolTrans = true;
                    _InternalLiveData = internalData;
                    _RunningWaitEvent.Set();
                    success = true;
                }

            }
            return success;
        }

        void UpdateAtmosphere(TelveriaPressureModule pm)
        {
            // Prefers the atmosphere module's final PV in that module's own unit; when it is
            // offline, the board's Atmosphere value in kPa is used. If the module is online but
            // has no TPressureVar PV, the channel's atmosphere is left unchanged.
            if (this._ATMRefModule.IsOnline)
            {
                if (this._ATMRefModule.Channel.VarMgr.Ref.PV is TPressureVar var)
                    pm.Channel.UpdateAtmosphere(var.Value, var.PUnit);
            }
            else
            {
                pm.Channel.UpdateAtmosphere(Livedata.Atmosphere, PressureUnit.kPa);
            }
        }

        /// <summary>
        /// For each enabled filter whose module is online, the threshold is the module span in kPa
        /// times pmFilterPerFS, and the filter is reconfigured only when that value differs from
        /// its current MaxDelta: moving the controlling module from a 7000 kPa span to a 1000 kPa
        /// span changes it from 3.5 to 0.5 kPa. Any exception is swallowed and the sample is
        /// returned with whatever fields were filtered before it.
        /// </summary>
        LiquidBoardLiveData PMFilterProcessedValue(LiquidBoardLiveData livedata)
        {
            try
            {
                if (PMFilterDic != null)
                {
                    double thereshold = double.NaN;
                    #region 内控压力模块数据滤波
                    if ((PMFilterDic[BoardFilterPMType.PM_FILTER_CONTROLING_MODULE]?.Enable ?? false) && ControllingModule.IsOnline)
                    {
                        // 计算内控压力模块的滤波阈值
                        thereshold = (UnitConvert(
                           ControllingModule.Channel.Range.Span,
                           ControllingModule.Channel.Range.Unit, PressureUnit.kPa)
                           ) * pmFilterPerFS;
                        if (thereshold != PMFilterDic[BoardFilterPMType.PM_FILTER_CONTROLING_MODULE].GetMaxDelta())
                        {
                            PMFilterDic[BoardFilterPMType.PM_FILTER_CONTROLING_MODULE].SetConfig(FilterType.MaxDelta, thereshold, 1, PMFilterSeconds);
                        }
                        livedata.Pressure = (float)PMFilterDic[BoardFilterPMType.PM_FILTER_CONTROLING_MODULE].Execute(livedata.Pressure);
                    }
                    #endregion

                    #region IPMH模块数据滤波
                    if ((PMFilterDic[BoardFilterPMType.PM_FILTER_IPMH]?.Enable ?? false) && IPMH.IsOnline)
                    {
                        thereshold = (UnitConvert(
                           IPMH.Channel.Range.Span,
                           IPMH.Channel.Range.Unit, PressureUnit.kPa)
                           ) * pmFilterPerFS;
                        if (thereshold != PMFilterDic[BoardFilterPMType.PM_FILTER_IPMH].GetMaxDelta())
                        {
                            PMFilterDic[BoardFilterPMType.PM_FILTER_IPMH].SetConfig(FilterType.MaxDelta, thereshold, 1, PMFilterSeconds);
                        }
                        livedata.IPMH_kPa_InnerPType = (float)PMFilterDic[BoardFilterPMType.PM_FILTER_IPMH].Execute(livedata.IPMH_kPa_InnerPType);
                    }
                    #endregion

                    #region 外部模块A数据滤波
                    if ((PMFilterDic[BoardFilterPMType.PM_FILTER_EXT]?.Enable ?? false) && IsExternalModuleOnline)
                    {
                        // 计算外部压力模块的滤波阈值
                        thereshold = (UnitConvert(
                           ExternalModules[0].Channel.Range.Span,
                           ExternalModules[0].Channel.Range.Unit, PressureUnit.kPa)
                           ) * pmFilterPerFS;
                        if (thereshold != PMFilterDic[BoardFilterPMType.PM_FILTER_EXT].GetMaxDelta())
                        {
                            PMFilterDic[BoardFilterPMType.PM_FILTER_EXT].SetConfig(FilterType.MaxDelta, thereshold, 1, PMFilterSeconds);
                        }
                        livedata.ExtAPressure = (float)PMFilterDic[BoardFilterPMType.PM_FILTER_EXT].Execute(livedata.ExtAPressure);
                    }
                    #endregion

                    #region 环境大气压模数据滤波
                    if ((PMFilterDic[BoardFilterPMType.PM_FILTER_ATM]?.Enable ?? false) && ATMRefModule.IsOnline)
                    {
                        // 计算大气压模块的滤波阈值
                        thereshold = (UnitConvert(
                           ATMRefModule.Channel.Range.Span,
                           ATMRefModule.Channel.Range.Unit, PressureUnit.kPa)
                           ) * pmFilterPerFS;
                        if (thereshold != PMFilterDic[BoardFilterPMType.PM_FILTER_ATM].GetMaxDelta())
                        {
                            PMFilterDic[BoardFilterPMType.PM_FILTER_ATM].SetConfig(FilterType.MaxDelta, thereshold, 1, PMFilterSeconds);
                        }
                        livedata.Atmosphere = (float)PMFilterDic[BoardFilterPMType.PM_FILTER_ATM].Execute(livedata.Atmosphere);
                    }
                    #endregion
                }
            }
            catch
            {

            }
            return livedata;
        }

        /// <summary>
        /// Walks the board's IPM status flags, stopping at the shorter of the flag array and the
        /// module list; each flagged module goes through the online handler with its own proxy
        /// byte. The result is true if at least one of them ended up online, and Initialize uses it
        /// to decide whether to select the controlling module.
        /// </summary>
        bool InitializeInternalModules()
        {
            bool success = true;
            bool interalNoEmpty = false;
            // 初始化内部模块
            bool[] internalsStatues = this.Livedata.IPMOnlineStatuses;
            for (int i = 0; i < internalsStatues.Length && i < this.InternalModules.Count; i++)
            {
                bool pmOnline = internalsStatues[i];
                TelveriaPressureModule pm = this.InternalModules[i];
                if (pmOnline)
                {// 压力模块在线
                    OnControlModuleOnlineStatusChanging(pm, true, pmOnline,ref _Livedata, pm.PMCommParams.Address);
                    if (pm.IsOnline)
                        interalNoEmpty |= success;
                }
            }
            return interalNoEmpty;
        }
        void InitializeATMModule()
        {
            // 内部大气压模块
            bool atmre = Livedata.HighBarmometerOnline;
            // The handler runs only when the flag is set; an offline atmosphere module needs no
            // action at startup.
            if (atmre)
            {
                OnATMModuleOnlineStatusChanging(_ATMRefModule, atmre, ref _Livedata);
            }

        }

        public override bool SetDeadBandSelfAdaptiveEnable(bool enable)
        {
            // Only the local feature flag changes; nothing is sent to the board and the result is
            // always true.
            LiquidFeature.DeadBandSelfAdaptiveEnable = enable;
            return true;
        }

        /// <summary>
        /// 添加实时数据到备份表
        /// </summary>
        public void AddOperationData(LiquidBoardLiveData boardLiveData)
        {
            // Builds one snapshot per call: the common fields always, plus the one sub-record
            // matching LiveDataType, which stays null when the board sample lacks that block.
            // Exception bytes become BitConverter text such as "01-A0". The record is
            // protobuf-serialized with a millisecond timestamp; any exception is discarded, so
            // recording never reaches the caller.
            try
            {
                OperationLivedata_Liquid liveData = new OperationLivedata_Liquid()
                {
                    LiveDataType = (byte)boardLiveData.LiveDataType,
                    CtrlStatus = (byte)boardLiveData.CtrlStatus,
                    CtrlExecutingProgress = boardLiveData.CtrlExecutingProgress,
                    ctrlModule = boardLiveData.CurrentCtrlModuleIndex,
                    ModulesStatus = boardLiveData.ModulesStatus,
                    CurrentCtrlModulePressureRaw = boardLiveData.CurrentCtrlModulePressureRaw,
                    CtrllingPressureType = (byte)boardLiveData.CtrllingPressureType,
                    Pressure = boardLiveData.Pressure,
                    Target = boardLiveData.Target,
                    PumpSourcePressure = boardLiveData.PumpSourcePressure,
                    SuperchargeFrontPressure = boardLiveData.SuperchargeFrontPressure,
                    PistonPosition = boardLiveData.PistonPosition,
                    IPMH_kPa_InnerPType = boardLiveData.IPMH_kPa_InnerPType,
                    ExtAPressure = boardLiveData.ExtAPressure,
                    ExtBPressure = boardLiveData.ExtBPressure,
                    Atmosphere = boardLiveData.Atmosphere,
                    AtmReferenceValue = boardLiveData.AtmReferenceValue,
                    SwitchByte = boardLiveData.SwitchByte,
                    SwitchActionValue = boardLiveData.SwitchActionValue,
                    ExpanderInfo = boardLiveData.ExpanderInfo,
                    ExpanderStep = (byte)boardLiveData.ExpanderStep,
                    Exception= boardLiveData.Exception._exceptionBytes== null ? string.Empty : BitConverter.ToString(boardLiveData.Exception._exceptionBytes),
                    Setting = GetOperationDataSetting()
                };
                //Liquid数据协议
                switch (boardLiveData.LiveDataType)
                {
                    case LiquidBoardLiveDataType.Calibration:
                        liveData.Calibration = GetOperationCalibrationLiveData(boardLiveData);
                        break;
                    case LiquidBoardLiveDataType.Voltage:
                        liveData.Voltage = GetOperationVoltageLiveData(boardLiveData);
                        break;
                    case LiquidBoardLiveDataType.Temperature:
                        liveData.Temperature = GetTemperatureLiveData(boardLiveData);
                        break;
                    case LiquidBoardLiveDataType.Current:
                        liveData.Current = GetCurrentLiveData(boardLiveData);
                        break;
                    case LiquidBoardLiveDataType.CtrlInformation:
                        liveData.CtrlInformation = GetCtrlInformationLiveData(boardLiveData);
                        break;
                    case LiquidBoardLiveDataType.CtrlDataInfo:
                        liveData.CtrlDataInfo = GetOperationCtrlDataInfoLiveData(boardLiveData);
                        break;
                    default:
                        break;
                }
              

                OperationData operationData = new OperationData()
                {
                    Type = OperationDataType.Livedata_Liquid,
                    DateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff"),
                    Data = CommonMethod.ProtobufSerialize(liveData)
                };

                OperationDataManager.Entity.AddOperationData(operationData);
            }
            catch
            { }
        }

        /// <summary>
        /// Returns null when the sample holds no control-information block; the other builders
        /// below follow the same rule, so AddOperationData leaves the matching field null.
        /// </summary>
        OperationCtrlInformationLiveData GetCtrlInformationLiveData(LiquidBoardLiveData boardLiveData)
        {
            if(boardLiveData.CtrlInformationData==null)
            {
                return null;
            }

            return new OperationCtrlInformationLiveData()
            {
                ControlPMLPressure = boardLiveData.CtrlInformationData.ControlPMLPressure,
                ControlPMHPressure = boardLiveData.CtrlInformationData.ControlPMHPressure,
                OpenCloseValves =  boardLiveData.CtrlInformationData.OpenCloseValves,
                ControlValveVinL = boardLiveData.CtrlInformationData.ControlValveVinL,
                ControlValveVoutL = boardLiveData.CtrlInformationData.ControlValveVoutL,
                ControlValveVinH = boardLiveData.CtrlInformationData.ControlValveVinH,
                ControlValveVoutH = boardLiveData.CtrlInformationData.ControlValveVoutH,
                PumpSourceOutput = boardLiveData.CtrlInformationData.PumpSourceOutput,
                PistonOutput = boardLiveData.CtrlInformationData.PistonOutput,
                PumpSpeed = boardLiveData.CtrlInformationData.PumpSpeed,
                PistonSpeed = boardLiveData.CtrlInformationData.PistonSpeed,
            };
        }

        OperationCurrentLiveData GetCurrentLiveData(LiquidBoardLiveData boardLiveData)
        {
            if (boardLiveData.CurrentData == null)
            {
                return null;
            }
            return new OperationCurrentLiveData()
            {
                PumpCurrent = boardLiveData.CurrentData.PumpCurrent,
                IsolationValveCurrent = boardLiveData.CurrentData.IsolationValveCurrent,
                LinValveCurrent = boardLiveData.CurrentData.LinValveCurrent,
                LoutValveCurrent = boardLiveData.CurrentData.LoutValveCurrent,
                HinValveCurrent = boardLiveData.CurrentData.HinValveCurrent,
                HoutValveCurrent = boardLiveData.CurrentData.HoutValveCurrent,
            };
        }

        OperationTemperatureLiveData GetTemperatureLiveData(LiquidBoardLiveData boardLiveData)
        {
            if (boardLiveData.TemperatureData == null)
            {
                return null;
            }
            return new OperationTemperatureLiveData()
            {
                CtrlBoardTemperature = boardLiveData.TemperatureData.CtrlBoardTemperature,
            };
        }

        OperationVoltageLiveData GetOperationVoltageLiveData(LiquidBoardLiveData boardLiveData)
        {
            if(boardLiveData.VoltageData==null)
            {
                return null;
            }
            return new OperationVoltageLiveData()
            {
                PowerVoltage = boardLiveData.VoltageData.PowerVoltage,
                P24V = boardLiveData.VoltageData.P24V,
                P12V = boardLiveData.VoltageData.P12V,
                P7V = boardLiveData.VoltageData.P7V,
                P5VForCtrlingModule = boardLiveData.VoltageData.P5VForCtrlingModule,
                P7VForExtModule = boardLiveData.VoltageData.P7VForExtModule,
                P5V = boardLiveData.VoltageData.P5V,
                Grating5V = boardLiveData.VoltageData.Grating5V,
            };
        }

        OperationCalibrationLiveData GetOperationCalibrationLiveData(LiquidBoardLiveData boardLiveData)
        {
            if(boardLiveData.CalibrationData==null)
            {
                return null;
            }

            return new OperationCalibrationLiveData()
            {
                IPMHRaw_kPa = boardLiveData.CalibrationData.IPMHRaw_kPa,
                IPMLRaw_kPa = boardLiveData.CalibrationData.IPMLRaw_kPa,
                ATM_Raw_kPa = boardLiveData.CalibrationData.ATM_Raw_kPa,
                PumpSourcePinRaw = boardLiveData.CalibrationData.PumpSourcePinRaw,
                SuperchargeFrontPctlRaw = boardLiveData.CalibrationData.SuperchargeFrontPctlRaw,
            };
        }

        /// <summary>
        /// DataInfo is joined with commas, so values 1, 2 and 3 become "1,2,3". A null DataInfo
        /// throws, which AddOperationData swallows, dropping the whole record.
        /// </summary>
        OperationCtrlDataInfoLiveData GetOperationCtrlDataInfoLiveData(LiquidBoardLiveData boardLiveData)
        {
            if (boardLiveData.CtrlDataInfos == null)
            {
                return null;
            }
            return new OperationCtrlDataInfoLiveData()
            {
                PML = boardLiveData.CtrlDataInfos.PML,
                PMH = boardLiveData.CtrlDataInfos.PMH,
                Pin = boardLiveData.CtrlDataInfos.Pin,
                SwitchValve = boardLiveData.CtrlDataInfos.SwitchValve,
                VinL = boardLiveData.CtrlDataInfos.VinL,
                VoutL = boardLiveData.CtrlDataInfos.VoutL,
                VinH = boardLiveData.CtrlDataInfos.VinH,
                VoutH = boardLiveData.CtrlDataInfos.VoutH,
                PumpSourceOutput = boardLiveData.CtrlDataInfos.PumpSourceOutput,
                PumpSpeed = boardLiveData.CtrlDataInfos.PumpSpeed,
                DataCount= boardLiveData.CtrlDataInfos.DataCount,
                ReceivedTime = boardLiveData.CtrlDataInfos.ReceivedTime,
                DataInfo = string.Join(",", boardLiveData.CtrlDataInfos.DataInfo.Select(o => o.ToString()))
            };
        }

        OperationSetting GetOperationDataSetting()
        {
            // The three user configurations are read again on every call, so each recorded sample
            // carries the settings in force at that moment.
            ControllerConfig controllerConfig = UserConfigManager.GetControllerConfig();
            SlewRateConfig rate = UserConfigManager.GetControllerSlewRateConfig();
            SlewRateConfig ventRate = UserConfigManager.GetVentSlewRateConfig();
            return new OperationSetting()
            {
                RangeSelectionMode = (byte)controllerConfig.RangeSelectionMode,
                PressureType = (byte)controllerConfig.PressureType,
                SlewRateType = rate.SlewRateType,
                SlewRatekPaPerSeconds = rate.SlewRatekPaPerSeconds,
                VentSlewRateType = ventRate.SlewRateType,
                VentSlewRatekPaPerSeconds = ventRate.SlewRatekPaPerSeconds
            };
        }

        public void AddOperationDataCommand(int code, string para, bool result)
        {
            try
            {
                // A null parameter string is stored as empty; any failure is discarded as in
                // AddOperationData.
                OperationCommand oc = new OperationCommand()
                {
                    Code = code,
                    Parameters = para ?? string.Empty,
                    Result = result
                };
                OperationData operationData = new OperationData()
                {
                    Type = OperationDataType.Command,
                    DateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff"),
                    Data = CommonMethod.ProtobufSerialize(oc)
                };
                OperationDataManager.Entity.AddOperationData(operationData);
            }
            catch
            { }
        }
        #endregion

        #region 功能扩展

        public override bool GetControllerPressureRange(out float lower_KPa_A, out float upper_KPa_A, out byte controlParameter)
        {
            // Outputs are zeroed first so they hold defined values on every false return. True
            // needs a board answer whose low and high limits are both non-zero; exceptions are
            // turned into false.
            lower_KPa_A = 0f;
            upper_KPa_A = 0f;
            controlParameter = 0x00;
            try
            {
                if (Commands.GetControlPressureRange(out LiquidControlPressureRangeConfig pressureRange))
                {
                    if (pressureRange != null &&
                        pressureRange?.PressureAbility_LowLimit_kPa_Abs != 0 &&
                        pressureRange?.PressureAbility_HighLimit_kPa_Abs != 0)
                    {
                        lower_KPa_A = pressureRange.PressureAbility_LowLimit_kPa_Abs;
                        upper_KPa_A = pressureRange.PressureAbility_HighLimit_kPa_Abs;
                        controlParameter = pressureRange.ControlParameter;
                        return true;
                    }

                }
                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public override bool SetControllerPressureRange(float lower_KPa_A, float upper_KPa_A, byte controlParameter)
        {
            try
            {
                // The three values are packed into one configuration and sent as a single command;
                // the result is the board's acceptance, or false on exception.
                LiquidControlPressureRangeConfig pressureRange = new LiquidControlPressureRangeConfig();
                pressureRange.PressureAbility_LowLimit_kPa_Abs = lower_KPa_A;
                pressureRange.PressureAbility_HighLimit_kPa_Abs = upper_KPa_A;
                pressureRange.ControlParameter = controlParameter;
                return Commands.SetControlPressureRange(pressureRange);

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 开始流程测试
        /// </summary>
        /// <param name="processTestItem">测试项目类型</param>
        /// <returns>测试命令是否发送成功</returns>
        public bool StartProcessTest(ControllerProcessTestType processTestItem)
        {
            return Commands.SetProcessDiagnosticItem((byte)processTestItem);
        }

        /// <summary>
        /// 获取流程测试状态
        /// </summary>
        /// <param name="processTestItem">测试项目类型</param>
        /// <param name="testResultMsg">测试结果</param>
        /// <returns>是否获取成功</returns>
        public bool GetProcessTestStatus(ControllerProcessTestType processTestItem, out string testResultMsg)
        {
            // For AccumulatorTest only, the status text is parsed: three characters after
            // "ERRcode=" give the code, left at 0 if not numeric. For codes 100 and 119 the text
            // between ":test=" and the next comma is read as value plus unit, the unit is mapped
            // with kPa as fallback, and the converted value becomes AccumulatorPressure_kPa. Any
            // other code, or a missing marker or comma, leaves the stored pressure unchanged; the
            // return value reflects only the command.
            bool success = Commands.GetProcessDiagnosticMessages((byte)processTestItem, out testResultMsg);
            if (success && !string.IsNullOrEmpty(testResultMsg))
            {
                //测试蓄能器准备值
                switch (processTestItem)
                {
                    case ControllerProcessTestType.AccumulatorTest:
                        int index = -1;
                        int errCode = 0;
                        string errFlag = "ERRcode=";
                        index = testResultMsg.IndexOf(errFlag);
                        //解析异常码
                        if (index != -1)
                        {
                            // Exactly three characters are taken, so "ERRcode=119,..." yields
                            // "119" while "ERRcode=99,..." yields "99,", which fails to parse and
                            // leaves errCode at 0.
                            var errSysmbol = testResultMsg.Substring(index + errFlag.Length, 3);
                            int.TryParse(errSysmbol, out errCode);
                        }

                        //99， 执行正常
                        //100，蓄能器真空
                        //119，蓄能器工作最低压力, 请打气后再执行
                        if (errCode == 100 || errCode == 119)
                        {
                            string testValue = ":test=";
                            index = testResultMsg.IndexOf(testValue);
                            if (index != -1)
                            {
                                index += testValue.Length;
                                int index2 = testResultMsg.IndexOf(',', index);
                                if (index2 != -1)
                                {
                                    var resultValue = testResultMsg.Substring(index, index2 - index);
                                    if (resultValue.ParseValueWithUnitText(out double value, out string unit))
                                    {
                                        PressureUnit unitObj = TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(unit) as PressureUnit;
                                        unitObj = unitObj == null ? PressureUnit.kPa : unitObj;
                                        AccumulatorPressure_kPa = UnitConvertToKPa(value, unitObj);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }


            }
            return success;
        }

        /// <summary>
        /// 设置流程测试状态
        /// </summary>
        /// <param name="processTestItem">测试项目类型</param>
        /// <param name="state">测试项目的各步骤标识，按协议设置</param>
        /// <returns>设置是否成功</returns>
        public bool SetProcessTestState(ControllerProcessTestType processTestItem, byte state)
        {
            return Commands.SetProcessDiagnosticStepState((byte)processTestItem, state);
        }

        public bool SetSwitchTest(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            return Commands.SetSwichTestParameters(state, mode, pressLower, pressUpper, maxSlewRate);
        }

        /// <summary>
        /// Brings the piston to a known position: select IPMH if the external module is in use,
        /// wait for the expander position sensor when expander loading is on, raise the slew rate,
        /// purge, pressurize above the higher of the two given pressures, then end in Measure.
        /// Progress moves to 10, 30 and 60 percent of the min..max span and then to max; with 0..80
        /// that is 8, 24, 48 and 80. Any signalled wait handle returns false, and the finally block
        /// restores parameters and progress in every case.
        /// </summary>
        internal bool PowerOnPistonPositionReset(Func<int, int> setProgress, int min, int max, float hpmPV_kPa, float epmPV_kPa, bool drv1IsLoadVolumeExpander, params EventWaitHandle[] waitEvents)
        {
            bool success = false;
            try
            {
                if (waitEvents == null || waitEvents.Length == 0)
                    return false;
                setProgress(min + (int)((max - min) * 0.1));
                //如果外置压力模块在线.且当前使用的是外置压力模块，则先切到IPMH
                if (this.IsExternalModuleOnline && Livedata.CurrentCtrlModuleIndex == 2)
                {
                    // Index 2 is the first external module. success is set only here, and it is
                    // what makes the finally block switch back to the external module.
                    if (this.IPMH.IsOnline)
                    {
                        Commands.SetControlModuleRange(false,(byte)(this.IPMH.PMCommParams.Address - 0x81));
                        success = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                //等待产生装置阻尼完成
                long tick = Environment.TickCount64;
                // Waits in 500 ms steps while expander loading is requested and the board reports
                // the piston position sensor offline. After 10 s an error is logged on every step;
                // the loop is left only when the sensor comes back or a wait handle is signalled.
                while (drv1IsLoadVolumeExpander && Livedata.ExpanderPistonPositionIsOffline)
                {
                    if (Environment.TickCount64 - tick > 10000)
                    {
                        LogHelper.Error($"Power on piston position reset fail. state:{Livedata.CtrlStatus}  hpm:{Livedata.IPMH_kPa_InnerPType}  pctrl:{Livedata.SuperchargeFrontPressure} position sensor Offline:{Livedata.ExpanderPistonPositionIsOffline}");
                    }
                    if (WaitHandle.WaitAny(waitEvents, 500) != WaitHandle.WaitTimeout)
                    {
                        return false;
                    }
                }

                // A clone is changed so Instance.ControlSettingParams stays as acknowledged and
                // can be resent in the finally block to undo the 2000 kPa/s slew rate.
                LiquidControlSettingParameters liqControlSettingParameters = Instance.ControlSettingParams.Clone();
                liqControlSettingParameters.ControlSlewRateOption.MaxRateEnable = true;
                liqControlSettingParameters.ControlSlewRateOption.CustomSlewRate_kPa_sec = 2000;
                Commands.SetControlParameters(liqControlSettingParameters);

                //先进性2次排空
                bool ventSuccess = false;
                int maxTimes = 2;
                // Up to two purge attempts of 60 s each; the purge command is resent whenever the
                // board leaves Purge, and two timeouts return false.
                for (int i = 0; i < maxTimes; i++)
                {
                    Commands.SetControlStatus(ControllerRunningStatus.Purge, false);
                    tick = Environment.TickCount64;
                    while (true)
                    {
                        if (WaitHandle.WaitAny(waitEvents, 300) != WaitHandle.WaitTimeout)
                        {
                            return false;
                        }

                        if (Livedata.CtrlStatus != ControllerRunningStatus.Purge)
                        {
                            Commands.SetControlStatus(ControllerRunningStatus.Purge, false);
                        }

                        if (Environment.TickCount64 - tick > 60000)
                        {
                            LogHelper.Error($"Power on piston position reset vent time out. state:{Livedata.CtrlStatus}  hpm:{Livedata.IPMH_kPa_InnerPType}  pctrl:{Livedata.SuperchargeFrontPressure}");
                            ventSuccess = false;
                            break;
                        }

                        float PG = 0;
                        PG = Livedata.CtrllingPressureType == PressureType.Pabs ? Livedata.SuperchargeFrontPressure - Livedata.Atmosphere : Livedata.SuperchargeFrontPressure;
                        // Venting counts as done when IPMH reads under 1000 and the supercharge
                        // front pressure, taken as gauge, is under 100. With Pabs, a front reading
                        // of 180 and atmosphere of 101 give 79, which passes.
                        if (Livedata.IPMH_kPa_InnerPType < 1000 && PG < 100)
                        {
                            ventSuccess = true;
                            break;
                        }
                    }

                    if(ventSuccess)
                    {
                        break;
                    }

                    if(!ventSuccess && i >=maxTimes -1)
                        return false;
                }
                
                
                setProgress(min + (int)((max - min) * 0.3));
                int controlTarget = 7000;
                // controlMax is the higher of the two pressures captured by the caller: hpm 3000
                // and epm 9000 give 9000.
                float controlMax = hpmPV_kPa;
                if (hpmPV_kPa < epmPV_kPa)
                {
                    controlMax = epmPV_kPa;
                }

                // Pressurizing is skipped when IPMH already reads within 200 of controlMax; e.g.
                // controlMax 9000 with IPMH at 8850 goes straight to Measure.
                if (controlMax - Livedata.IPMH_kPa_InnerPType > 200)
                {
                    #region 外部压力值大于7000, 先控制到第一个值
                    // Above 7000 the board is first brought to 7000, counted as reached at 6900 or
                    // more, with two attempts of 60 s; the final target follows. With controlMax
                    // 9000: first 7000, then a target of 9100 until IPMH reads at least 9000.
                    if (controlMax > controlTarget)
                    {
                        bool controlSuccess = false;

                        //先控制到第一个值7000
                        for (int i = 0, firstTargetMaxTimes = 2; i < firstTargetMaxTimes; i++)
                        {
                            Commands.SetTargetPressure((float)controlTarget);
                            Commands.SetControlStatus(ControllerRunningStatus.Control, false);

                            tick = Environment.TickCount64;
                            while (true)
                            {
                                if (WaitHandle.WaitAny(waitEvents, 100) != WaitHandle.WaitTimeout)
                                {
                                    return false;
                                }

                                if (Livedata.CtrlStatus != ControllerRunningStatus.Control)
                                {
                                    Commands.SetTargetPressure((float)controlTarget);
                                    Commands.SetControlStatus(ControllerRunningStatus.Control, false);
                                }

                                if(Environment.TickCount64 - tick > 60000)
                                {
                                    LogHelper.Error($"Power on piston position reset Control time out. state:{Livedata.CtrlStatus} target:{controlTarget}  hpm:{Livedata.IPMH_kPa_InnerPType}");
                                    controlSuccess = false;
                                    break;
                                }

                                if (Livedata.IPMH_kPa_InnerPType >= controlTarget - 100)
                                {
                                    controlSuccess = true;
                                    break;
                                }
                            }

                            if (controlSuccess)
                            {
                                break;
                            }

                            if (!controlSuccess && i >= firstTargetMaxTimes - 1)
                            {
                                return false;
                            }
                        }

                    }
                    #endregion

                    setProgress(min + (int)((max - min) * 0.6));
                    bool controlSuccess2 = false;
                    //控制到第2个值外部最大压力+100kPa，IPMH会超量程所以前面先控制到7000
                    int controlMaxTimes = 2;
                    for (int i = 0; i < controlMaxTimes; i++)
                    {
                        // The target is 100 above controlMax while success needs only controlMax,
                        // so the board does not have to settle exactly on the target. Target and
                        // Control are resent whenever the board leaves Control.
                        Commands.SetTargetPressure(controlMax + 100);
                        Commands.SetControlStatus(ControllerRunningStatus.Control, false);

                        tick = Environment.TickCount64;
                        while (true)
                        {
                            if (WaitHandle.WaitAny(waitEvents, 100) != WaitHandle.WaitTimeout)
                            {
                                return false;
                            }

                            if (Livedata.CtrlStatus != ControllerRunningStatus.Control)
                            {
                                Commands.SetTargetPressure(controlMax + 100);
                                Commands.SetControlStatus(ControllerRunningStatus.Control, false);
                            }

                            if (Environment.TickCount64 - tick > 60000)
                            {
                                LogHelper.Error($"Power on piston position reset Control time out. state:{Livedata.CtrlStatus} target:{controlMax}  hpm:{Livedata.IPMH_kPa_InnerPType}");
                                controlSuccess2 = false;
                                break;
                            }

                            if (Livedata.IPMH_kPa_InnerPType >= controlMax)
                            {
                                controlSuccess2 = true;
                                break;
                            }
                        }

                        if (controlSuccess2)
                        {
                            break;
                        }

                        if (!controlSuccess2 && i >= controlMaxTimes - 1)
                        {
                            return false;
                        }
                    }


                }
            
                //最后切回测量
                Commands.SetControlStatus(ControllerRunningStatus.Measure, false);
                setProgress(max);
                return true;

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
            finally
            {
                //阻尼的话启动阻尼
                if (drv1IsLoadVolumeExpander)
                {
                    //初始化然后阻尼
                    LoadVolumeExpanderMode expanderMode = new LoadVolumeExpanderMode(Obdalio.Core.Switch.SwitchStatus.ON);
                    // The finally block runs whether the reset succeeded, failed or was cancelled:
                    // expander mode is re-armed on DRV1 when the caller had switched it off, the
                    // external module is selected again when this method switched away from it,
                    // and the acknowledged control parameters are resent.
                    ExtendInterfaceService.Instance.SetDORunningMode("DRV1", expanderMode);
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(true);
                }

                //回到外置压力模块
                if (success && this.IsExternalModuleOnline)
                {
                    Commands.SetControlModuleRange(false,(byte)(this.ExternalModules[0].PMCommParams.Address - 0x81));
                }
                //恢复之前的控制控制设置参数
                Commands.SetControlParameters(Instance.ControlSettingParams);

                setProgress(max);
            }
        }

        /// <summary>
        /// Board-run accumulator check. Returns true at once when no check is due and none is
        /// forced. With isNeedExhaust it exhausts, pulses the valves five times a second apart, and
        /// returns false when the pump source pressure exceeds 500 (600 when the controller reads
        /// absolute). It then starts the board's AccumulatorTest up to twice and reads the result
        /// through GetProcessTestStatus, which is what updates the stored pressure. Any signalled
        /// wait handle returns false.
        /// </summary>
        internal bool CheckingAccumulator(Func<int, int> setProgress, int min, int max, EventWaitHandle[] waitEvents, bool isNeedExhaust, bool isForceChecking = false)
        {
            if (waitEvents == null || waitEvents.Length == 0)
                return false;

            //蓄能器不需要检测或蓄能器检测中断
            if (!isForceChecking && !this.IsAccumulatorCheckRequired)
            {
                setProgress(max);
                return true;

            }

            int waitIndex;
            int effectSum = setProgress(min + 5);

            if (isNeedExhaust && base.SetExhaust())
            {
                int waitPurgeTimes = 0;
                do
                {
                    // A do-while with a post-increment bound: the body runs up to 21 times, about
                    // 10.5 s, resending the exhaust command until the board reports Exhaust.
                    waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                    if (waitIndex != WaitHandle.WaitTimeout)
                    {
                        return false;
                    }
                    base.SetExhaust();
                }
                while (Livedata.CtrlStatus != ControllerRunningStatus.Exhaust && waitPurgeTimes++ < 20);

                // 等待排空完成
                int progress = Livedata.CtrlExecutingProgress;
                // Waits until progress reaches 100 or the board leaves Exhaust; progress is
                // sampled once before the loop, so an already finished exhaust skips the wait.
                while (Livedata.CtrlStatus == ControllerRunningStatus.Exhaust && progress < 100)
                {
                    waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                    if (waitIndex != WaitHandle.WaitTimeout)
                    {
                        return false;
                    }
                    progress = Livedata.CtrlExecutingProgress;
                }
                effectSum = setProgress(min + 10);

                for (int i = 0; i < 5; i++)
                {
                    // 判断控制器PS的压力，如果大于500Kpa就提示：'请打开连接到回油箱的阀门
                    Commands.SetValvesStatus(1, 1, 1, 1, 1, 0, 0);
                    waitIndex = WaitHandle.WaitAny(waitEvents, 1000);
                    if (waitIndex != WaitHandle.WaitTimeout)
                    {
                        return false;
                    }
                    Commands.SetValvesStatus(1, 0, 0, 1, 1, 0, 0);
                }
                double maxPressuer = 500;
                if (Instance.Livedata.CtrllingPressureType == PressureType.Pabs)
                    maxPressuer += 100;
                // Instance is this same object, so this reads the same Livedata as the rest of the
                // method.
                if (Instance.Livedata.PumpSourcePressure > maxPressuer)
                {
                    return false;
                }
                Commands.SetValvesStatus(1, 1, 1, 1, 1, 0, 0);
            }

            min = effectSum;
            int timeMax = 2;
            for (int times = 1; times <= timeMax; times++)
            {
                //开始蓄能器检测
                if (StartProcessTest(ControllerProcessTestType.AccumulatorTest))
                {
                    // 等待进入蓄能器检测状态
                    int waitPurgeTimes = 0;
                    // Waits up to ten 200 ms steps for the board to enter the test; a test status
                    // already at 100 percent counts as not entered, so a finished earlier run is
                    // not taken for this one.
                    while ((Livedata.CtrlStatus != ControllerRunningStatus.GaugAccumulatorTest || (Livedata.CtrlStatus == ControllerRunningStatus.GaugAccumulatorTest && Livedata.CtrlExecutingProgress >= 100)) && waitPurgeTimes++ < 10)
                    {
                        waitIndex = WaitHandle.WaitAny(waitEvents, 200);
                        if (waitIndex != WaitHandle.WaitTimeout)
                        {
                            return false;
                        }
                    }

                    // 等待蓄能器检测完成
                    int progress = Livedata.CtrlExecutingProgress;
                    while (Livedata.CtrlStatus == ControllerRunningStatus.GaugAccumulatorTest && progress < 100)
                    {
                        waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                        if (waitIndex != WaitHandle.WaitTimeout)
                        {
                            return false;
                        }
                        // Each attempt covers half of the range left after the exhaust: with min
                        // 10 and max 100, 50 percent progress gives 10 + 90 × 50 / 200 = 32. min
                        // then moves to the last value for the second attempt.
                        effectSum = min + (max - min) * progress / (100 * timeMax);
                        setProgress(effectSum);
                        progress = Livedata.CtrlExecutingProgress;
                    }

                    min = effectSum;

                    // The result is read after a completed run or after the second attempt. The
                    // method returns true afterwards either way, so the test outcome is seen only
                    // through AccumulatorPressure_kPa.
                    if (progress == 100 || times == timeMax)
                    {// 蓄能器检测完成
                        GetProcessTestStatus(ControllerProcessTestType.AccumulatorTest, out _);
                        break;
                    }
                }
            }
            setProgress(max);
            return true;
        }

        /// <summary>
        /// Host-computed accumulator check. DRV1 is taken out of Expander mode, IPMH is selected if
        /// the external module was controlling, and the slew rate is raised on a clone. Three
        /// rounds of exhaust, vent and pressurize each yield a pressure from the recorded samples;
        /// values from successful rounds are grouped by FindClosestNumbers and averaged into
        /// AccumulatorPressure_kPa. The finally block restores parameters, expander mode and module
        /// whatever the result.
        /// </summary>
        internal bool CheckingAccumulatorByHost(Func<int, int> setProgress, int min, int max, params EventWaitHandle[] waitEvents)
        {
            bool changeExpanderMode = false;
            bool changeCtrlModuleRange = false;
            LiquidControlSettingParameters accumulatorCheckSettingParams;
            try
            {
                //处理阻尼，先将其切成测量再处理
                ExtendInterfaceService service = ExtendInterfaceService.Instance;
                if (service?.DRV1?.RunningMode?.Mode==ExtendInterfaceRunningMode.Expander)
                {
                    ManualRunningMode expanderMode = new ManualRunningMode(Obdalio.Core.Switch.SwitchStatus.ON);
                    ExtendInterfaceService.Instance.SetDORunningMode("DRV1", expanderMode);
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(false);
                    changeExpanderMode = true;
                }

                //切换量程
                if (this.IsExternalModuleOnline && Livedata.CurrentCtrlModuleIndex == 2)
                {
                    if (this.IPMH.IsOnline)
                    {
                        Commands.SetControlModuleRange(false,(byte)(this.IPMH.PMCommParams.Address - 0x81));
                        changeCtrlModuleRange = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                if(waitEvents == null || waitEvents.Length ==0)
                    return false;

                accumulatorCheckSettingParams = Instance.ControlSettingParams.Clone();
                accumulatorCheckSettingParams.ControlSlewRateOption.MaxRateEnable = true;
                accumulatorCheckSettingParams.ControlSlewRateOption.CustomSlewRate_kPa_sec = 2000;
                Commands.SetControlParameters(accumulatorCheckSettingParams);

                //执行3次,计算蓄能器压力值
                var acDataList = new List<List<ValueSample>>();
                var arTestList = new List<(ACTestResultType,double)>();
                int exhaustTimes = 3;
                int runningLength = max - min;
                for (int i = 0; i < exhaustTimes; i++)
                {
                    // Each round takes a third of the range, with marks at 20, 40, 60 and 80
                    // percent of that third; CalculateProgress shows the rounding.
                    setProgress(CalculateProgress(min, max, exhaustTimes, i, 0.2));
                    ACTestResultType resultType = ACTestResultType.Unknown;
                    resultType = ExhaustTask(waitEvents);

                    setProgress(CalculateProgress(min, max, exhaustTimes, i, 0.4));
                    // Each step runs only if the previous one succeeded, so a round's result is
                    // the first failure or cancel, or else the outcome of the calculation.
                    if (resultType == ACTestResultType.Success)
                    {
                        resultType = VentTask(waitEvents);
                    }

                    setProgress(CalculateProgress(min, max, exhaustTimes, i, 0.6));
                    if (resultType == ACTestResultType.Success)
                    {
                        resultType = ACTestTask(waitEvents);
                    }

                    setProgress(CalculateProgress(min, max, exhaustTimes, i, 0.8));
                    List<ValueSample> controllingModulePressAcSamples = null;
                    var  ACpv = double.NaN;
                    if (resultType == ACTestResultType.Success)
                    {
                        //去除异常的值
                        controllingModulePressAcSamples = Livedata.CtrlDataInfos.ValueSamples
                            .Where(o => o.SampleValue > -100 && o.SampleValue < 5000)
                            .ToList();
                        // Samples outside -100..5000 are dropped before the calculation, which
                        // filters again to 0..5000; the kept list is added to acDataList.
                        acDataList.Add(controllingModulePressAcSamples);
                        resultType = GetACPressureValueByLine(controllingModulePressAcSamples, out ACpv);
                    }

                    arTestList.Add((resultType, ACpv));
                    if (resultType == ACTestResultType.Success)
                    {
                        LogHelper.Info($"蓄能器压力值：{ACpv}");
                    }
                    else
                    {
                        LogHelper.Info($"蓄能器测试失败：{resultType}");
                    }
                }

                List<double> pvList = new List<double>();
                int countIndex = 0;
                // Only pressures from successful rounds are collected; failed rounds carry NaN and
                // are skipped here.
                for (; countIndex < arTestList?.Count; countIndex++)
                {
                    if (arTestList[countIndex].Item1 == ACTestResultType.Success)
                    {
                        pvList.Add(arTestList[countIndex].Item2);
                    }
                }

                if (pvList?.Count > 0)
                {
                    // The largest group within 200 kPa is averaged: 1500, 1520 and 2100 give
                    // [1500, 1520] and 1510. With no successful round the stored pressure is left
                    // unchanged and false is returned.
                    AccumulatorPressure_kPa = FindClosestNumbers(pvList).Average();
                    setProgress(max);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                //如果是阻尼的话，恢复阻尼状态
                Commands.SetControlParameters(Instance.ControlSettingParams);
                if (changeExpanderMode)
                {
                    LoadVolumeExpanderMode expanderMode = new LoadVolumeExpanderMode(Obdalio.Core.Switch.SwitchStatus.ON);
                    ExtendInterfaceService.Instance.SetDORunningMode("DRV1", expanderMode);
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(true);
                }
                //回到外置压力模块
                if (changeCtrlModuleRange && this.IsExternalModuleOnline)
                {
                    Commands.SetControlModuleRange(false,(byte)(this.ExternalModules[0].PMCommParams.Address - 0x81));
                }
            }
        }

        /// <summary>
        /// The result is an offset over max minus min; min itself is not added. Integer division
        /// truncates the step: for 0..100 and three rounds the step is 33, so round 1 at 0.2 gives
        /// 33 + 6.6 = 39.6, cast to 39.
        /// </summary>
        int CalculateProgress(int min, int max, int count, int index, double percent)
        {
            int realMax = max - min;
            return (int)(realMax / count * index + realMax / count * percent);
        }

        /// <summary>
        /// Sends Exhaust and checks every second for up to 2 minutes, resending while the board is
        /// in another status. Success needs Exhaust with progress 100 or a gauge pump source
        /// pressure under 50: under Pg the reading is used as is, otherwise atmosphere is
        /// subtracted, so 140 absolute with 101 atmosphere gives 39. A signalled handle gives
        /// Cancel, the time limit OutTime.
        /// </summary>
        ACTestResultType ExhaustTask(EventWaitHandle[] waitEvents)
        {
            long tick;
            int waitIndex;
            ACTestResultType result = ACTestResultType.Unknown;
            tick = Environment.TickCount64;
            Commands.SetControlStatus(ControllerRunningStatus.Exhaust, false);
            float pumpPressure = 0;

            while (true)
            {
                waitIndex = WaitHandle.WaitAny(waitEvents, 1000);
                if (waitIndex != WaitHandle.WaitTimeout)
                {
                    result = ACTestResultType.Cancel;
                    break;
                }

                if (Environment.TickCount64 - tick > 2 * 60 * 1000)
                {
                    result = ACTestResultType.OutTime;
                    break;
                }

                if (Livedata.CtrlStatus != ControllerRunningStatus.Exhaust)
                {
                    Commands.SetControlStatus(ControllerRunningStatus.Exhaust, false);
                }

                pumpPressure = Livedata.CtrllingPressureType == PressureType.Pg ? Livedata.PumpSourcePressure : Livedata.PumpSourcePressure - Livedata.Atmosphere;
                if (Livedata.CtrlStatus == ControllerRunningStatus.Exhaust && (Livedata.CtrlExecutingProgress >= 100 || pumpPressure < 50))
                {
                    result = ACTestResultType.Success;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as ExhaustTask with Purge and a 1-minute limit; a stable vent reported by
        /// IsVentingStabled also counts as success and is checked before the status is resent.
        /// </summary>
        ACTestResultType VentTask(EventWaitHandle[] waitEvents)
        {
            long tick;
            int waitIndex;
            ACTestResultType resultType = ACTestResultType.Unknown;
            tick = Environment.TickCount64;
            Commands.SetControlStatus(ControllerRunningStatus.Purge, true);
            float pumpPressure = 0;
            while (true)
            {
                waitIndex = WaitHandle.WaitAny(waitEvents, 1000);
                if (waitIndex != WaitHandle.WaitTimeout)
                {
                    resultType = ACTestResultType.Cancel;
                    break;
                }

                if (Environment.TickCount64 - tick > 1 * 60 * 1000)
                {
                    resultType = ACTestResultType.OutTime;
                    break;
                }

                if (IsVentingStabled)
                {
                    resultType = ACTestResultType.Success;
                    break;
                }

                if (Livedata.CtrlStatus != ControllerRunningStatus.Purge)
                {
                    Commands.SetControlStatus(ControllerRunningStatus.Purge, true);
                }

                pumpPressure = Livedata.CtrllingPressureType == PressureType.Pg ? Livedata.PumpSourcePressure : Livedata.PumpSourcePressure - Livedata.Atmosphere;
                if (Livedata.CtrlStatus == ControllerRunningStatus.Purge && (Livedata.CtrlExecutingProgress >= 100 || pumpPressure < 50))
                {
                    resultType = ACTestResultType.Success;
                    break;
                }
            }

            return resultType;
        }

        /// <summary>
        /// The board is held in Measure, its control-data buffer cleared, and LiveDataRunningMode
        /// set to 6 so the poller requests CtrlDataInfo every cycle for the samples read
        /// afterwards. After the valves are set, success is a gauge pump source pressure above 5000
        /// within a minute. The mode is then set to 1, which resumes the normal poll rotation, and
        /// the board is purged, whatever the result.
        /// </summary>
        ACTestResultType ACTestTask(EventWaitHandle[] waitEvents)
        {
            bool testSecondCondition = false;
            bool success = false;
            ACTestResultType result = ACTestResultType.Unknown;
            //保持在measure
            Commands.SetControlStatus(ControllerRunningStatus.Measure, true);

            //清空控制器的数据
            Livedata.CtrlDataInfos.Clear();
            //1s左右的数据是马达已经停止转动，不然一直在抖动
            this.LiveDataRunningMode = 6;
            Thread.Sleep(1000);

            long tick = Environment.TickCount64;
            Commands.SetValvesStatus(0, 1, 0, 0, 0, 0.25f, 0);
            float testSuccessSourceBoundary = 5000;

            float pumpPressure = 0;
            while (true)
            {
                int waitIndex = WaitHandle.WaitAny(waitEvents, 200);
                if (waitIndex != WaitHandle.WaitTimeout)
                {
                    result = ACTestResultType.Cancel;
                    break;
                }

                if (Environment.TickCount64 - tick > 1 * 60 * 1000)
                {
                    result = ACTestResultType.OutTime;
                    break;
                }
                
                pumpPressure = Livedata.CtrllingPressureType == PressureType.Pg ? Livedata.PumpSourcePressure : Livedata.PumpSourcePressure - Livedata.Atmosphere;
                if (pumpPressure > testSuccessSourceBoundary)
                {
                    result=ACTestResultType.Success;
                    break;
                }
            }

            this.LiveDataRunningMode = 1;
            Commands.SetControlStatus(ControllerRunningStatus.Purge, true);
            return result;
        }

        /// <summary>
        /// 按照直线计算
        /// </summary>
        /// <returns></returns>
        ACTestResultType GetACPressureValueByLine(List<ValueSample> acData, out double acPV)
        {
            // Filters to 0..5000, then pads a 0 at the first tick and a 5000 at the last, so the
            // fitted line runs from 0 at index 0 to 5000 at the last index and a is 0. A residual
            // is a sample minus the line; the largest positive one marks the jump, and the six
            // samples after it give the result. E.g. 11 points: the line rises 500 per index, 2400
            // at index 3 has residual 900, and indices 4..9 are used.
            ACTestResultType result = ACTestResultType.Unknown;
            acPV = 0;
            // An empty filtered list makes data[0] throw; CheckingAccumulatorByHost catches that
            // and returns false.
            List<ValueSample> data = acData?.Where(o => o.SampleValue > 0 && o.SampleValue < 5000).ToList();
            //计算先增加一个第0数据
            data.Insert(0, new ValueSample() { Tick = data[0].Tick, SampleValue = 0 });
            data.Insert(data.Count, new ValueSample() { Tick = data[data.Count - 1].Tick, SampleValue = 5000 });
            if(data?.Count<0)
            {
                result = ACTestResultType.Fail;
                return result;
            }

            long rowData1Tick = data[0].Tick;
            long rowLastTick = data[data.Count - 1].Tick;
            long totalRunningTick = rowLastTick - rowData1Tick;

            // Ticks are milliseconds, as the log text states; a run shorter than 5 s is classed as
            // PressureLow.
            if (totalRunningTick < 5000)
            {
                LogHelper.Info($"蓄能器测试失败：运行时间过低 {totalRunningTick} < {5000}ms");
                result = ACTestResultType.PressureLow;
                return result;
            }

            //拟合斜率
            double b = (data.Last().SampleValue - data.First().SampleValue) / (data.Count - 1);
            //拟合截距                 
            double a = data.Last().SampleValue - (b * (data.Count - 1));

            //计算差值
            var abValue = new List<(long, double, double,int)>();
            for (int i = 0; i < data.Count; i++)
            {
                double left = data[i].SampleValue;
                int index = i;
                double right = b * index + a;
                double abs = left - right;
                abValue.Add((data[i].Tick, Math.Round(left, 2), abs, i));
            }
            var log = string.Join(",", abValue.Select(s => s.Item2.ToString("0.00") + "[" + s.Item3.ToString("0.00") + "]"));
            LogHelper.Info("蓄能器计算集合： " + log);

            //去除差值小于0的值，并且升序
            var abValueNotNeg = abValue.Where(d => d.Item3 > 0).ToList();
            if (abValueNotNeg.Count > 0)
            {
                //查询出发生最大差值的tick,再回推1，再加6
                var first = abValueNotNeg.OrderByDescending(d => d.Item3).First();
                long subTick = first.Item1 - rowData1Tick;
                double quotient = (double)subTick / totalRunningTick;
                // A jump in the second half of the run is rejected: in a 10000 ms run, a peak at
                // 6000 ms gives 0.6 and PressureLow.
                if(quotient > 0.5)
                {
                    result = ACTestResultType.PressureLow;
                    return result;
                }

                // Six samples must follow the peak: a peak at index 5 needs 5 + 7 = 12 points, so
                // 12 points pass and 11 fail.
                if (first.Item4 + 1 + 6 > data.Count)
                {
                    return ACTestResultType.PressureLow;
                }

                List<double> pressureList = new List<double>();
                for(int i= first.Item4 + 1;i < first.Item4 + 1 + 6; i++)
                {
                    pressureList.Add(abValue[i].Item2);
                }
                pressureList.Sort();
                // The average of the third and fourth of six sorted values is their median, which
                // ignores the two highest and two lowest; the values rounded to two decimals in
                // abValue are used.
                acPV = (pressureList[2] + pressureList[3]) / 2;

                if (acPV > 0 && acPV < 5000)
                {
                    return ACTestResultType.Success;
                }
                else
                {
                    return ACTestResultType.PressureLow;
                }
            }
            return ACTestResultType.PressureLow;
        }

        /// <summary>
        /// 基于滑动窗口的全局最大变化检测
        /// </summary>
        /// <returns></returns>
        ACTestResultType GetACPressureValueSlidingWindow(List<ValueSample> acData, out double acPV)
        {
            // Alternative calculation: finds the 16-sample window with the largest total of
            // absolute step changes, rejects runs under 5 s or windows starting in the second
            // half, takes the highest sample in that window and the median of the six samples
            // after it. It keeps -100..5000 and adds no padding points.
            ACTestResultType result = ACTestResultType.Unknown;
            acPV = 0;
            List<ValueSample> data = acData?.Where(o => o.SampleValue > -100 && o.SampleValue < 5000).ToList();
            if (data?.Count < 0)
            {
                result = ACTestResultType.Fail;
                return result;
            }

            //测试数据开始的时间
            long rowData1Tick = data[0].Tick;
            //测试数据最后的 时间
            long rowLastTick = data[data.Count - 1].Tick;
            //总变运行时间
            long totalRunningTick = rowLastTick - rowData1Tick;
            int windowSize = 16;
            var maxWindowValue = SlidingWindowMaxChange(data, windowSize);
            long maxChangeStart = maxWindowValue.Item1;
            long maxChangeEnd = maxWindowValue.Item2;
            double maxChange = maxWindowValue.Item3;
            long maxChangeRunning = maxChangeStart - rowData1Tick;
            double maxChangeSumWindowPercent = (double)maxChangeRunning / (double)totalRunningTick;
            StringBuilder debugString = new StringBuilder();
            debugString.AppendLine($"最大变化的窗口开始于Tick={maxChangeStart}，结束于Tick={maxChangeEnd}，总变化幅度为{maxChange}， 执行总时间{rowLastTick}-{rowData1Tick}={totalRunningTick},  执行到最大窗口时间{maxChangeRunning} ,  最大变化率在执行时间的百分比{maxChangeSumWindowPercent}");
            LogHelper.Info(debugString.ToString());

            if (totalRunningTick < 5000)
            {
                result = ACTestResultType.PressureLow;
                return result;
            }

            if (maxChangeSumWindowPercent > 0.5)
            {
                result = ACTestResultType.PressureLow;
                return result;
            }
            // Window bounds are inclusive on both ticks; the highest sample wins, and
            // OrderByDescending is stable, so of equal values the earliest is kept.
            var maxSample = data.Where(o => !(o.Tick < maxChangeStart) && !(o.Tick > maxChangeEnd)).OrderByDescending(s => s.SampleValue).FirstOrDefault();
            if (maxSample == null)
            {
                result = ACTestResultType.Fail;
                return result;
            }
            //查询出发生最大差值的tick,再回推1，再加6
            int index = data.FindIndex(o => o.Tick == maxSample.Tick);
            // FindIndex returns the first sample with that tick, so if ticks repeat the six
            // following samples start after the first match.
            if (index < 0)
            {
                result = ACTestResultType.Fail;
                return result;
            }

            if (index + 1 + 6 > data.Count)
            {
                result = ACTestResultType.Fail;
                return result;
            }

            List<double> sampleList = new List<double>();
            for (int i = index + 1; i < index + 1 + 6; i++)
            {
                sampleList.Add(data[i].SampleValue);
            }
            sampleList.Sort();
            acPV = (sampleList[2] + sampleList[3]) / 2;
            if (acPV > 0 && acPV < 5000)
            {
                result = ACTestResultType.Success;
            }
            else
            {
                result = ACTestResultType.Fail;
            }
            return result;
        }
        (long startTick, long endTick, double maxChange) SlidingWindowMaxChange(List<ValueSample> data, int windowSize)
        {
            // Every run of windowSize consecutive samples is scored by the sum of its windowSize -
            // 1 absolute differences, so 16 samples give 15 steps. Strictly greater keeps the
            // earliest window on a tie, and with fewer samples than windowSize no window is scored
            // and (0, 0, 0) is returned.
            double maxChange = 0;
            long maxChangeStartTick = 0;
            long maxChangeEndTick = 0;

            for (int i = 0; i <= data.Count - windowSize; i++)
            {
                double tempMaxChange = 0;
                for (int j = i + 1; j < i + windowSize; j++)
                {
                    tempMaxChange += Math.Abs(data[j].SampleValue - data[j - 1].SampleValue);
                }
                if (tempMaxChange > maxChange)
                {
                    maxChange = tempMaxChange;
                    maxChangeStartTick = data[i].Tick;
                    maxChangeEndTick = data[i + windowSize - 1].Tick;

                }
            }
            return (maxChangeStartTick, maxChangeEndTick, maxChange);
        }

        /// <summary>
        /// 寻找发生变化的数据
        /// </summary>
        /// <param name="numbers"></param>
        /// <param name="threshold"></param>
        /// <returns></returns>
        List<double> FindClosestNumbers(List<double> numbers, double threshold = 200)
        {
            // Sorts numbers in place, changing the caller's list, then slides a window whose
            // spread stays under threshold. Because ties use >=, the later of equally large
            // windows wins: 1500, 1520, 2100, 2150 give [2100, 2150]. A null or empty list gives
            // an empty list.
            if (numbers == null || numbers.Count == 0)
                return new List<double>();

            numbers.Sort();

            int maxCount = 0; // 最大数量
            int startIndex = 0; // 起始索引
            int firstIndex = 0;// 上一个数据下标
            //寻找最大数量的数据，开始下标与结束下标
            for (int i = 0; i < numbers.Count; i++)
            {
                //大于设定的值
                while (numbers[i] - numbers[firstIndex] >= threshold)
                {
                    firstIndex++;
                }

                var count = i - firstIndex + 1;
                //不小于已确定的值
                if (count >= maxCount)
                {
                    //设置最大量数据
                    maxCount = count;
                    //设置想开始下标
                    startIndex = firstIndex;

                }
            }
            return numbers.GetRange(startIndex, maxCount);
        }
        /// <summary>
        /// 设置当前蓄能器的压力值
        /// </summary>
        /// <param name="accumulatorPressure_kPa"></param>
        internal void UpdateAccumulatorInfo(double accumulatorPressure_kPa,DateTime updateDatetime)
        {
            // The setter stamps DateTime.Now and the given time then replaces it; the background
            // save started by the setter reads the timestamp when it runs, so it may store either
            // value.
            AccumulatorPressure_kPa = accumulatorPressure_kPa;
            AccumulatorPressure_UpdateDatetime = updateDatetime;
        }
        #endregion

        #region 控制任务

        /// <summary>
        /// 设置蓄能器线程检测
        /// </summary>
        /// <returns></returns>
        public bool StartCheckingAccumulatorTask()
        {
            // Runs the host accumulator check as a control task reporting CheckingAccumulator with
            // 0..100 progress; the task's wait handle cancels it. On failure the progress is set
            // to 105, the value this class uses to mark a failed run. True means only that the
            // base started the task.
            var task = base.StartNewControlTask((ctrlTaskData) =>
            {
                XResult result = XResult.Abort;
                base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 0);
                var suc = CheckingAccumulatorByHost((progress) =>
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, progress);
                    return base.ControlExecutingProgress;
                }, 0, 100, new EventWaitHandle[] { ctrlTaskData.WaitEvent });
                if (suc)
                {
                    result = XResult.Success;
                }
                else
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 105);
                    result = XResult.Failed_By_Execute;
                }
                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });
            if (task != null)
                return true;
            return false;
        }

        /// <summary>
        /// 设置阻尼
        /// </summary>
        /// <returns></returns>
        public bool StartLoadVolumeExpanderTask()
        {
            // The IPMH and external pressures are captured before anything changes and are the
            // pressures PowerOnPistonPositionReset must exceed. DRV1 is taken out of Expander mode
            // first; changeExpanderMode tells the reset to wait for the position sensor and to
            // re-arm expander mode in its finally block. Progress runs 0..80 during the reset and
            // is set to 100 on success.
            var task = base.StartNewControlTask((ctrlTaskData) =>
            {
                float hpm_pv_kPa = Instance.Livedata.IPMH_kPa_InnerPType;
                float epm_pv_kPa = Instance.Livedata.ExtAPressure;
                bool changeExpanderMode = false;
                bool changeCtrlModuleRange = false;
                //处理阻尼，先将其切成测量再处理
                ExtendInterfaceService service = ExtendInterfaceService.Instance;
                if (service?.DRV1?.RunningMode?.Mode == ExtendInterfaceRunningMode.Expander)
                {
                    ManualRunningMode expanderMode = new ManualRunningMode(Obdalio.Core.Switch.SwitchStatus.ON);
                    ExtendInterfaceService.Instance.SetDORunningMode("DRV1", expanderMode);
                    ExtendInterfaceService.Instance?.DRV1?.SetStatus(false);
                    changeExpanderMode = true;
                }

                XResult result = XResult.Abort;
                base.SetControlRunningStatus(ControllerRunningStatus.Expander, 0);
                var suc = PowerOnPistonPositionReset((progress) =>
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.Expander, progress);
                    return base.ControlExecutingProgress;
                }, 0, 80, hpm_pv_kPa, epm_pv_kPa, changeExpanderMode, new EventWaitHandle[] { ctrlTaskData.WaitEvent });
                if (suc)
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.Expander, 100);
                    result = XResult.Success;
                }
                else
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 105);
                    result = XResult.Failed_By_Execute;
                }
                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });
            if (task != null)
                return true;
            return false;
        }

        /// <summary>
        /// 辅助液体吸入
        /// </summary>
        /// <returns></returns>
        public bool StartAuxiliaryliquidsuctionTask()
        {
            // Starts DoAuxiliaryliquidsuction as a control task with the same progress and failure
            // reporting as StartCheckingAccumulatorTask.
            var task = base.StartNewControlTask((ctrlTaskData) =>
            {
                XResult result = XResult.Abort;
                base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 0);
                var suc = DoAuxiliaryliquidsuction((progress) =>
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, progress);
                    return base.ControlExecutingProgress;
                }, new EventWaitHandle[] { ctrlTaskData.WaitEvent });
                if (suc)
                {
                    result = XResult.Success;
                }
                else
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 105);
                    result = XResult.Failed_By_Execute;
                }
                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });
            if (task != null)
                return true;
            return false;
        }

        /// <summary>
        /// Exhausts first; without a finished exhaust no suction is tried. Then up to three
        /// attempts: one valve set, a 15 s wait, progress 60, 70 or 80, another valve set, then
        /// polling every 500 ms for up to 10 s until the pump source pressure reaches 2000 (2100
        /// when the controller reads absolute). The board ends in Measure in every case, and
        /// progress ends at 100 or 105.
        /// </summary>
        bool DoAuxiliaryliquidsuction(Func<int, int> setProgress, EventWaitHandle[] waitEvents)
        {
            bool isExhaustFinished = false;
            bool suc = false;
            setProgress(0);
            if (base.SetExhaust())
            {
                setProgress(5);
                isExhaustFinished = WaitExhaustToFinish(waitEvents);
            }
            else
            {
                isExhaustFinished = false;
            }
            setProgress(20);
            if (isExhaustFinished)
            {
                bool WaitFailed = false;
                //3次机会
                int maxcount = 0;
                while (maxcount++ < 3)
                {
                    // A rejected valve command simply uses up the attempt; the loop goes on to the
                    // next one.
                    if (Commands.SetValvesStatus(0, 1, 1, 0, 0, 1, 0))
                    {
                        //等待15秒
                        int waitIndex;
                        waitIndex = WaitHandle.WaitAny(waitEvents, 15000);
                        if (waitIndex != WaitHandle.WaitTimeout)
                        {
                            //abort
                            WaitFailed = true;
                            break;
                        }
                        if (maxcount == 1) setProgress(60);
                        else if (maxcount == 2) setProgress(70);
                        else if (maxcount == 3) setProgress(80);
                        //关掉DR1.5和DR8,DR3
                        if (Commands.SetValvesStatus(0, 0, 0, 0, 0, 1, 0))
                        {
                            int ticks = Environment.TickCount;
                            //等待10秒
                            while (true)
                            {
                                waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                                if (waitIndex != WaitHandle.WaitTimeout)
                                {
                                    WaitFailed = true;
                                    break;
                                }
                                float testSuccessSourceBoundary = 2000;
                                if (Livedata.CtrllingPressureType == PressureType.Pabs)
                                    testSuccessSourceBoundary += 100;
                                if (Livedata.PumpSourcePressure >= testSuccessSourceBoundary)
                                {
                                    setProgress(90);
                                    suc = true;
                                    break;
                                }
                                if (Environment.TickCount - ticks > 10000)
                                {
                                    break;
                                }
                            }
                            if (suc || WaitFailed)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            Commands.SetControlStatus(ControllerRunningStatus.Measure, true);
            if (suc)
                setProgress(100);
            else
                setProgress(105);
            return suc;
        }
        /// <summary>
        /// Waits up to 20 steps of 500 ms for the board to enter Exhaust, then until it leaves or
        /// reports 100 percent. True only if the last progress read is exactly 100: leaving Exhaust
        /// at 80 gives false, and so does a board that never entered Exhaust unless it already
        /// reported 100.
        /// </summary>
        bool WaitExhaustToFinish(EventWaitHandle[] waitEvents)
        {
            int waitPurgeTimes = 0;
            while (Livedata.CtrlStatus != ControllerRunningStatus.Exhaust && waitPurgeTimes++ < 20)
            {
                int waitIndex;
                waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                if (waitIndex != WaitHandle.WaitTimeout)
                {
                    return false;
                }
            }

            // 等待排空完成
            int progress = Livedata.CtrlExecutingProgress;
            while (Livedata.CtrlStatus == ControllerRunningStatus.Exhaust && progress < 100)
            {
                int waitIndex;
                waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                if (waitIndex != WaitHandle.WaitTimeout)
                {
                    return false;
                }
                progress = Livedata.CtrlExecutingProgress;
            }
            return progress == 100;
        }

        /// <summary>
        /// 对阀门的清洗
        /// </summary>
        /// <returns></returns>
        public bool StartCleaningValveTask()
        {
            // Runs DoCleaningValve as a control task with the same reporting as the other tasks in
            // this region.
            var task = base.StartNewControlTask((ctrlTaskData) =>
            {
                XResult result = XResult.Abort;
                base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 0);
                var suc = DoCleaningValve((progress) =>
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, progress);
                    return base.ControlExecutingProgress;
                }, new EventWaitHandle[] { ctrlTaskData.WaitEvent });
                if (suc)
                {
                    result = XResult.Success;
                }
                else
                {
                    base.SetControlRunningStatus(ControllerRunningStatus.CheckingAccumulator, 105);
                    result = XResult.Failed_By_Execute;
                }
                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });
            if (task != null)
                return true;
            return false;
        }

        /// <summary>
        /// Up to three rounds. A round exhausts, then runs five pulses: pressurize to 7500,
        /// resending the valve pattern while the pump output reads 0, switch valves, and wait for
        /// the pressure to fall under 100. It then pressurizes to 7500 once more, holds 1.5 s and
        /// watches five one-second steps; a fall of more than 100 in any step fails the round.
        /// Rounds stop on cancel or success, and the board is purged at the end.
        /// </summary>
        bool DoCleaningValve(Func<int, int> setProgress, EventWaitHandle[] waitEvents)
        {
            bool isExhaustFinished = false;
            bool suc = false;
            int waitIndex = 0;
            bool WaitFailed = false;
            int progressNumber = 0;
            setProgress(0);
            for (int i = 0; i < 3; i++)
            {
                // Round 0 reports 5 after the exhaust, 8 to 20 over the five pulses and 30 at its
                // end; rounds 1 and 2 start from 30 and 60.
                progressNumber = 30 * i;
                if (base.SetExhaust())
                {
                    isExhaustFinished = WaitExhaustToFinish(waitEvents);
                }
                else
                {
                    isExhaustFinished = false;
                }
                progressNumber += 5;
                setProgress(progressNumber);
                if (isExhaustFinished)
                {
                    //关掉ds8和ds1.5  打开ds3
                    for (int j = 0; j < 5; j++)
                    {
                        if (Commands.SetValvesStatus(0, 0, 1, 0, 0, 1, 0))
                        {
                            while (true)
                            {
                                // The pressurize waits have no time limit of their own; they end
                                // on reaching 7500 with an accepted valve change, or on a
                                // signalled wait handle.
                                if (Livedata.PumpSourcePressure >= 7500)
                                {
                                    if (Commands.SetValvesStatus(0, 1, 1, 0, 0, 0, 0))
                                    {
                                        suc = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (Livedata.CtrlInformationData.PumpSourceOutput == 0)
                                    {
                                        Commands.SetValvesStatus(0, 0, 1, 0, 0, 1, 0);
                                    }
                                }
                                waitIndex = WaitHandle.WaitAny(waitEvents, 100);
                                if (waitIndex != WaitHandle.WaitTimeout)
                                {
                                    suc = false;
                                    WaitFailed = true;
                                    break;
                                }
                            }
                            if (suc == true)
                            {
                                while (true)
                                {
                                    if (Livedata.PumpSourcePressure < 100)
                                    {
                                        suc = true;
                                        break;
                                    }
                                    waitIndex = WaitHandle.WaitAny(waitEvents, 500);
                                    if (waitIndex != WaitHandle.WaitTimeout)
                                    {
                                        suc = false;
                                        WaitFailed = true;
                                        break;
                                    }
                                }
                            }
                        }

                        progressNumber += 3;
                        setProgress(progressNumber);
                        if (WaitFailed)
                        {
                            break;
                        }
                    }
                    if (suc == true)
                    {
                        if (Commands.SetValvesStatus(0, 1, 0, 0, 0, 0.5f, 0))
                        {
                            while (true)
                            {
                                if (Livedata.PumpSourcePressure >= 7500)
                                {
                                    if (Commands.SetValvesStatus(0, 1, 0, 0, 0, 0, 0))
                                    {
                                        suc = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (Livedata.CtrlInformationData.PumpSourceOutput == 0)
                                    {
                                        Commands.SetValvesStatus(0, 1, 0, 0, 0, 0.5f, 0);
                                    }
                                }
                                waitIndex = WaitHandle.WaitAny(waitEvents, 100);
                                if (waitIndex != WaitHandle.WaitTimeout)
                                {
                                    suc = false;
                                    WaitFailed = true;
                                    break;
                                }
                            }
                            if (suc == true)
                            {
                                waitIndex = WaitHandle.WaitAny(waitEvents, 1500);
                                if (waitIndex != WaitHandle.WaitTimeout)
                                {
                                    suc = false;
                                    WaitFailed = true;
                                }
                            }
                            //关闭ds3
                            suc = true;
                            for (int k = 0; k < 5; k++)
                            {
                                float PcBefore = Livedata.PumpSourcePressure;
                                waitIndex = WaitHandle.WaitAny(waitEvents, 1000);
                                if (waitIndex != WaitHandle.WaitTimeout)
                                {
                                    suc = false;
                                    WaitFailed = true;
                                }
                                if (PcBefore - Livedata.PumpSourcePressure > 100)
                                {
                                    suc = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                progressNumber += 10;
                setProgress(progressNumber);

                if (WaitFailed || suc)
                {
                    break;
                }
            }
            Commands.SetControlStatus(ControllerRunningStatus.Purge, true);
            if (suc)
                setProgress(100);
            else
                setProgress(105);
            return suc;
        }
        #endregion

        #region 阻尼

        /// <summary>
        /// 获取阻尼信息
        /// </summary>
        /// <returns>bit0:阻尼模式 bit1:阻尼开关状态 bit2:仪表输出暂停</returns>
        internal byte GetExpanderInfo()
        {
            // Bit 0 is set when DRV1 runs in Expander mode, bit 1 from the debounced DRV1 state,
            // bit 2 while output is paused. Turning on is taken at once; turning off only on the
            // eleventh consecutive off reading, since the counter must first reach 10, about 1.1 s
            // at the default poll period, and any on reading in between resets it. The pause
            // request is cleared once the last processed sample has no expander step, so bit 2 is
            // only sent during a step.
            byte expanderInfo = 0;
            DOInterface drv1 = ExtendInterfaceService.Instance?.DRV1;
            if (drv1?.RunningMode?.Mode == ExtendInterfaceRunningMode.Expander)
            {
                expanderInfo |= 0x01;
            }
            if (drv1 != null)
            {
                bool isOn = drv1.IsOn;
                // 关闭状态需要连续多次确认
                if (ExpanderState != isOn && !isOn && ExpanderStateFilterTimes < 10)
                {
                    ExpanderStateFilterTimes++;
                }
                else
                {
                    ExpanderState = isOn;
                    ExpanderStateFilterTimes = 0;
                }
                if (ExpanderState)
                {
                    expanderInfo |= 0x02;
                }
            }
            if (Livedata.ExpanderStep == 0 && IsBoardStopOutput)
            {
                IsBoardStopOutput = false;
            }
            if (IsBoardStopOutput)
            {
                expanderInfo |= 0x04;
            }
            return expanderInfo;
        }

        /// <summary>
        /// 阻尼模式下设置DRV1开关
        /// </summary>
        bool SetExpanderDRV1IsTurnOn(bool isOn)
        {
            // Changes DRV1 only in Expander mode; in any other mode it returns false and leaves
            // the output untouched, so board reports cannot override a DRV1 run in another mode.
            bool success = false;
            DOInterface drv1 = ExtendInterfaceService.Instance?.DRV1;
            if (drv1?.RunningMode?.Mode == ExtendInterfaceRunningMode.Expander)
            {
                success = drv1.SetStatus(isOn);
            }
            return success;
        }
        #endregion
    }
}
