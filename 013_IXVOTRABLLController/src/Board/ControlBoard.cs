/*
 * Holds the state and logic shared by every control board: one static board link created lazily
 * from the manufacturer SystemBoard settings, version and serial-number reads over that link, and
 * per-instance module lists, statuses, processed pressures and mode commands. Derived boards
 * supply the protocol side through the abstract members. The protected per-frame steps
 * (OnStabilizing, OnAutoZeroing, OnFrontDoorDamping) compare the current tick with a stored one,
 * so they only advance when they are called repeatedly. Host control tasks run one at a time on
 * the thread pool. While a task runs, its status overrides the board's, and a daemon thread hands
 * the status back about a second after the task ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.Log;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// The control board every controller drives: the shared board link, the pressure modules behind the
    /// board, the processed pressures, stability, auto-zero, front-door debounce, control tasks and the
    /// mode commands. The protocol-facing parts are the abstract and virtual members the gas and liquid
    /// boards override.
    /// </summary>
    public abstract class ControlBoard
    {
        #region Board link
        /// <summary>
        /// Key of the board link in the manufacturer SystemBoard settings file: a serial port name
        /// (optionally "COM3,115200") or "tcp://host:port".
        /// </summary>
        public const string BoardLinkSettingKey = "ControlBoard_Link";
        /// <summary>
        /// Used when the settings file is missing or holds no usable value for BoardLinkSettingKey.
        /// </summary>
        public const string DefaultBoardLink = "COM3";
        /// <summary>Board codes the program defines itself: version text with CRC and build time, serial number read/write (ASCII).</summary>
        public const ushort FirmwareVersionExCode = 243, GetSerialNumberCode = 244, SetSerialNumberCode = 245;

        /// <summary>
        /// Guards the lazy creation of s_CommClient, so two threads asking at once cannot create
        /// two links.
        /// </summary>
        static readonly object s_CommLock = new object();
        /// <summary>
        /// One link shared by every ControlBoard instance, because it is static.
        /// </summary>
        static ICommClient s_CommClient;

        public static ICommClient CommClient
        {
            get
            {
                // The settings are read only on first access. Editing the file afterwards does not
                // change the cached client.
                lock (s_CommLock)
                    return s_CommClient ??= CreateCommClient(ReadBoardLinkSetting());
            }
        }

        static string ReadBoardLinkSetting()
        {
            // When the file is missing, the configs stay empty and the lookup yields no value,
            // which falls back to DefaultBoardLink.
            var configs = new Dictionary<string, SettingCollections>();
            var file = ConfigManager.GetFilePath(ConfigFileName.SystemBoard, ConfigDefine.ConfigPath_Current_Mfr);
            if (System.IO.File.Exists(file))
                ConfigManager.LoadFile(file, configs);
            var value = ConfigManager.GetSetting(configs, ConfigFileName.SystemBoard.ToString(), BoardLinkSettingKey)?.Value;
            // Surrounding whitespace is trimmed, so " COM4 " opens COM4.
            return string.IsNullOrWhiteSpace(value) ? DefaultBoardLink : value.Trim();
        }

        /// <summary>"tcp://host:port" gives a TCP link, anything else a serial port "NAME[,baud]" at 8N1.</summary>
        public static ICommClient CreateCommClient(string link)
        {
            if (link.StartsWith("tcp://", StringComparison.OrdinalIgnoreCase))
            {
                var hostPort = link.Substring(6).TrimEnd('/');
                // The last colon splits the host from the port, so "board:5000" gives host "board"
                // and port 5000.
                int colon = hostPort.LastIndexOf(':');
                var host = hostPort.Substring(0, colon);
                // A host that is not an IP literal is resolved through DNS, and the first IPv4
                // address is used.
                if (!IPAddress.TryParse(host, out var address))
                    address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                return new XTcpClient(address, int.Parse(hostPort.Substring(colon + 1)));
            }
            // "COM3,9600" gives port COM3 at 9600 baud; "COM3" alone gives 115200 baud.
            var parts = link.Split(',');
            int baud = parts.Length > 1 ? int.Parse(parts[1]) : 115200;
            return new XSerialClient(parts[0], baud, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
        }

        /// <summary>
        /// Connect is tried only when the link is not already open.
        /// </summary>
        static bool EnsureOpen() => CommClient.IsOpen || CommClient.Connect();

        /// <summary>
        /// Static, so a single handler hears connection changes of every board and learns which
        /// board changed from the first argument.
        /// </summary>
        public static event Action<ControlBoard, BoardConnectionStatus> OnControlBoardConnectionStatusChanged;

        /// <summary>
        /// Reads the firmware and hardware versions and the extended firmware text (CRC, build time).
        /// </summary>
        public static bool GetVersions(out XVersion firmwareVersion, out XHardwareVersion hardwareVersion, out string crcCheck, out string buildTime)
        {
            // The outputs are preset, so every false return leaves them at their defaults.
            hardwareVersion = XHardwareVersion.Default;
            crcCheck = buildTime = string.Empty;
            if (!CheckConnection(out firmwareVersion, out _))
                return false;
            var cmds = new CppiCommands(CommClient, 1);
            if (!cmds.GetHardwareVersion(out var hw))
                return false;
            // A version object of another type is rebuilt from its text.
            hardwareVersion = hw as XHardwareVersion ?? new XHardwareVersion(hw.Text);
            // Its result is ignored: the method still returns true when the extended read fails,
            // and crcCheck and buildTime stay empty.
            GetFirmwareVersionEx(cmds.Dispatcher, out _, out crcCheck, out buildTime);
            return true;
        }

        /// <summary>Opens the link if needed and reads the firmware version and the serial number.</summary>
        public static bool CheckConnection(out XVersion firmwareVersion, out string serialNumber)
        {
            firmwareVersion = XVersion.Default;
            serialNumber = string.Empty;
            // Any exception from connecting or reading is logged and turned into false.
            try
            {
                if (!EnsureOpen())
                    return false;
                var cmds = new CppiCommands(CommClient, 1);
                if (!cmds.GetFirmwareVersion(out firmwareVersion))
                    return false;
                // The serial number's result is ignored, so an empty serial number does not fail
                // the check.
                ReadSerialNumber(cmds.Dispatcher, out serialNumber);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads "{version}_{CRC}_{Category}_{build date T time}.bin" (ASCII); the version gets the category.
        /// </summary>
        public static bool GetFirmwareVersionEx(IDispatcher dispatcher, out XVersion fwVersion, out string crcCheck, out string buildTime)
        {
            fwVersion = XVersion.Default;
            crcCheck = buildTime = string.Empty;
            // A null text means no reply or a reply with a failed status.
            var text = ExecuteText(dispatcher, FirmwareVersionExCode, null);
            if (text == null)
                return false;
            if (text.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(0, text.Length - 4);
            var parts = text.Split('_');
            // Fewer than four parts cannot hold version, CRC, category and build time; the outputs
            // stay at their defaults.
            if (parts.Length < 4)
                return false;
            crcCheck = parts[1];
            buildTime = parts[parts.Length - 1];
            // The middle parts rejoin as the category, so "v1_c0_Gas_b1" gives CRC "c0", build
            // "b1" and version "Gas v1", while "v1_c0_A_B_b1" gives version "A_B v1".
            fwVersion = new XVersion(string.Join("_", parts, 2, parts.Length - 3) + " " + parts[0]);
            return true;
        }

        static bool ReadSerialNumber(IDispatcher dispatcher, out string serialNumber)
        {
            // A missing reply becomes an empty string, so success means only that at least one
            // character came back.
            serialNumber = ExecuteText(dispatcher, GetSerialNumberCode, null) ?? string.Empty;
            return serialNumber.Length > 0;
        }

        static string ExecuteText(IDispatcher dispatcher, ushort code, byte[] data)
        {
            var reply = dispatcher.Execute(new iCppiTelegram(1, code, data)) as iCppiTelegram;
            // The reply block is read as ASCII up to its Length, and trailing NUL padding is
            // removed.
            return iCppiTelegram.IsStatusOk(reply) ? System.Text.Encoding.ASCII.GetString(reply.Block, 0, reply.Length).TrimEnd('\0') : null;
        }
        #endregion

        #region Protocol-facing members (gas and liquid boards)
        /// <summary>
        /// The abstract members are the protocol side each derived board supplies: its commands,
        /// feature data, live data, pressure ranges, daemon control and initialization.
        /// </summary>
        public abstract IControlCommands ControlCommands { get; }
        public abstract ControlBoardFeature Feature { get; }
        public abstract bool IsLiquidControl { get; }
        public abstract ILiveData BoardLiveData { get; }
        public abstract PressureType PressureType { get; }
        public abstract PressureType PressureTypeFromControlSettingParams { get; }
        /// <summary>
        /// Defaults to false for boards that do not report supply pressure over-range.
        /// </summary>
        public virtual bool IsPositiveSupplyPressureOverRange => false;
        public virtual bool IsVaccumSupplyPressureOverRange => false;
        public abstract RangeSelectionMode RangeSelectionMode { get; set; }
        public abstract TelveriaPressureModule ATMRefModule { get; }
        public abstract bool GetControllerPressureRange(out float lower_KPa_A, out float upper_KPa_A, out byte controlParameter);
        public abstract bool SetControllerPressureRange(float lower_KPa_A, float upper_KPa_A, byte controlParameter);
        public abstract bool Initialize();
        public abstract bool UnInitialize();
        public abstract void SetFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion);
        public abstract bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings);
        public abstract bool SetDeadBandSelfAdaptiveEnable(bool enable);
        public abstract bool StartDaemon();
        public abstract bool StopDaemon();
        public abstract bool SuspendDaemon();
        public abstract bool ResumeDaemon();

        /// <summary>The online module whose proxy address is address, or null.</summary>
        public virtual TelveriaPressureModule GetForwardModule(int address)
            => _TelveriaPressureModules.FirstOrDefault(pm => pm != null && pm.IsOnline && pm.PMCommParams?.Address == address);
        #endregion

        /// <summary>
        /// TargetParams gets a back reference to this board. The zero-stability band starts at 0
        /// over 30 s until SetControlStabilityConfig replaces it.
        /// </summary>
        protected ControlBoard()
        {
            TargetParams = new TargetParams { Board = this };
            ControllingStability.Enable = true;
            VentingStability.Enable = true;
            ZeroSharedStability.SetStability(ZeroStabilityKey, StabilityType.PeakToPeak, 0, 30);
        }

        #region Modules
        /// <summary>
        /// From its use below, index 0 of the internal modules is the high module and index 1 the
        /// low module.
        /// </summary>
        protected List<TelveriaPressureModule> _InternalModules = new List<TelveriaPressureModule>();
        protected List<TelveriaPressureModule> _ExternalModules = new List<TelveriaPressureModule>();
        /// <summary>
        /// GetForwardModule searches this list, not the internal or external lists.
        /// </summary>
        protected List<TelveriaPressureModule> _TelveriaPressureModules = new List<TelveriaPressureModule>();
        /// <summary>
        /// Changed only through AddControlableModule and RemoveControlableModule, which raise
        /// OnControlableModulesChanged.
        /// </summary>
        protected List<TelveriaPressureModule> _ControllableModules = new List<TelveriaPressureModule>();
        public IReadOnlyList<TelveriaPressureModule> InternalModules => _InternalModules;
        public IReadOnlyList<TelveriaPressureModule> ExternalModules => _ExternalModules;
        public IReadOnlyList<TelveriaPressureModule> TelveriaPressureModules => _TelveriaPressureModules;
        public IReadOnlyList<TelveriaPressureModule> ControllableModules => _ControllableModules;

        TelveriaPressureModule _ControllingModule;
        /// <summary>Never null once the board has modules: the first internal module until the board names one.</summary>
        public TelveriaPressureModule ControllingModule
        {
            // When no module has been named, the first internal module is used, and null when
            // there are none.
            get => _ControllingModule ?? (_InternalModules.Count > 0 ? _InternalModules[0] : null);
            protected set => _ControllingModule = value;
        }

        PressureFunctionalItem _ControllingFunctionItem;
        public PressureFunctionalItem ControllingFunctionItem
        {
            // Without an explicit item, the controlling module's currently selected functional
            // item is used.
            get => _ControllingFunctionItem ?? ControllingModule?.Channel?.SelectedPressureFunctionalItem;
            protected set => _ControllingFunctionItem = value;
        }

        /// <summary>
        /// With no modules, both this and IsLowControllingModule are false, because of the count
        /// checks.
        /// </summary>
        public bool IsHighControllingModule => _InternalModules.Count > 0 && ControllingModule == _InternalModules[0];
        public bool IsLowControllingModule => _InternalModules.Count > 1 && ControllingModule == _InternalModules[1];
        /// <summary>
        /// Compares by reference, so only a module object held in the external list counts.
        /// </summary>
        public bool IsExtControllingModule => _ExternalModules.Contains(ControllingModule);
        public bool IsExternalModuleOnline => _ExternalModules.Any(pm => pm?.IsOnline ?? false);

        public event Action<ControlBoard, TelveriaPressureModule, bool> OnControlableModulesChanged;

        protected void AddControlableModule(TelveriaPressureModule pm)
        {
            // Null and duplicate modules are ignored, so the event fires at most once for each
            // added module.
            if (pm == null || _ControllableModules.Contains(pm)) return;
            // The saved configuration is loaded before the module becomes visible in the list or
            // the event fires, so handlers see it configured.
            PressureModuleConfigLoadingHandle?.Invoke(pm, this);
            _ControllableModules.Add(pm);
            OnControlableModulesChanged?.Invoke(this, pm, true);
        }

        protected void RemoveControlableModule(TelveriaPressureModule pm)
        {
            // The event fires only when the module was actually in the list.
            if (pm == null || !_ControllableModules.Remove(pm)) return;
            OnControlableModulesChanged?.Invoke(this, pm, false);
        }
        #endregion

        #region Events
        public event Action<ControlBoard, PressureFunctionalItem> OnControllingFunctionItemChanged;
        public event Action<ControlBoard, bool> OnControlModuleChanging;
        public event Action<ControlBoard, ControllerRunningStatus> OnControllingStatusChanged;
        public event Action<ControlBoard, TelveriaPressureModule, bool, bool> OnPressureModuleStatusChanged;
        public event Action<ControlBoard, TelveriaPressureModule, bool> OnATMModuleStatusChanged;
        /// <summary>Called after every processed live-data frame.</summary>
        public Action<ControlBoard> OnLivedataUpdating;
        /// <summary>Loads a module's saved configuration when it comes online as a controllable module.</summary>
        public Action<PressureModule, ControlBoard> PressureModuleConfigLoadingHandle;

        /// <summary>
        /// These raise methods let derived boards fire the events, which only this class can
        /// invoke.
        /// </summary>
        protected void TriggerOnControlModuleChangingEvent(bool isChanged) => OnControlModuleChanging?.Invoke(this, isChanged);
        protected void TriggerOnControllingFunctionItemChangedEvent(PressureFunctionalItem item) => OnControllingFunctionItemChanged?.Invoke(this, item);
        protected void TriggerOnControllingStatusChangedEvent(ControllerRunningStatus status) => OnControllingStatusChanged?.Invoke(this, status);
        protected void TriggerOnPressureModuleStatusChangedEvent(TelveriaPressureModule pm, bool isInternal, bool isOnline) => OnPressureModuleStatusChanged?.Invoke(this, pm, isInternal, isOnline);
        protected void TriggerOnATMModuleStatusChangedEvent(TelveriaPressureModule pm, bool isOnline) => OnATMModuleStatusChanged?.Invoke(this, pm, isOnline);
        #endregion

        #region Status
        /// <summary>
        /// Starts as None, so the first real status always counts as a change.
        /// </summary>
        BoardConnectionStatus _ConnectionStatus = BoardConnectionStatus.None;
        public BoardConnectionStatus ConnectionStatus
        {
            get => _ConnectionStatus;
            set
            {
                // Setting the same status again raises nothing.
                if (_ConnectionStatus == value) return;
                _ConnectionStatus = value;
                OnControlBoardConnectionStatusChanged?.Invoke(this, value);
            }
        }

        /// <summary>Status and progress as the board reports them.</summary>
        public ControllerRunningStatus Status_Original { get; protected set; } = ControllerRunningStatus.Measure;
        /// <summary>
        /// The _Original values are the board's own reports; Status and ControlExecutingProgress
        /// may instead show a host task's values.
        /// </summary>
        public int ControlExecutingProgress_Original { get; protected set; }

        /// <summary>
        /// Volatile, because the daemon thread clears it while other threads read Status.
        /// </summary>
        volatile bool _IsHostStatus;
        ControllerRunningStatus _HostStatus;
        int _HostProgress;
        /// <summary>While a host control task runs, the status it sets; otherwise the board's.</summary>
        public ControllerRunningStatus Status => _IsHostStatus ? _HostStatus : Status_Original;
        public int ControlExecutingProgress => _IsHostStatus ? _HostProgress : ControlExecutingProgress_Original;

        /// <summary>Sets the status a host task reports until the task ends.</summary>
        public void SetControlRunningStatus(ControllerRunningStatus status, int progress)
        {
            _HostStatus = status;
            _HostProgress = progress;
            // The flag is set after the status and progress, so a reader that sees it set finds
            // the new values. It is cleared only by CheckControlTaskFinished or
            // StopControlTaskDaemon.
            _IsHostStatus = true;
        }

        public TargetParams TargetParams { get; }
        public bool IsUp => Status == ControllerRunningStatus.Up;
        #endregion

        #region Pressures and stability
        /// <summary>
        /// All processed pressures are NaN until a derived board sets them from live data.
        /// </summary>
        public double FilteredPressure_kPa { get; protected set; } = double.NaN;
        public double FilteredPressure_kPa_G { get; protected set; } = double.NaN;
        public double TaredPressure_kPa { get; protected set; } = double.NaN;
        public double HeightCorrectedPressure_kPa { get; protected set; } = double.NaN;
        public double FinalPressure_kPa { get; protected set; } = double.NaN;

        const string ZeroStabilityKey = "Zero";
        public Stability ControllingStability { get; } = new Stability(PressureUnit.kPa);
        public Stability VentingStability { get; } = new Stability(PressureUnit.kPa);
        public SharedStability ZeroSharedStability { get; } = new SharedStability();
        /// <summary>
        /// Each stability flag counts only in its matching status; for example, a stable reading in
        /// Vent does not make IsControllingStabled true.
        /// </summary>
        public bool IsControllingStabled => Status == ControllerRunningStatus.Control && ControllingStability.IsStabled;
        public bool IsVentingStabled => Status == ControllerRunningStatus.Vent && VentingStability.IsStabled;

        /// <summary>Single-sided band in kPa held for seconds, for controlling, venting and the zero reading.</summary>
        public void SetControlStabilityConfig(double stabilityValuekPaInSingleSide, int stabilityTimeSeconds)
        {
            // The same single-sided band and hold time apply to controlling, venting and the zero
            // reading.
            ControllingStability.SetConfig(StabilityType.PeakToPeak, stabilityValuekPaInSingleSide, stabilityTimeSeconds);
            VentingStability.SetConfig(StabilityType.PeakToPeak, stabilityValuekPaInSingleSide, stabilityTimeSeconds);
            ZeroSharedStability.SetStability(ZeroStabilityKey, StabilityType.PeakToPeak, stabilityValuekPaInSingleSide, stabilityTimeSeconds);
        }

        public bool VentConvertMeasure_Enable { get; set; }
        public int VentConvertMeasure_DwellSeconds { get; set; } = 10;
        /// <summary>
        /// A value of -1 means no stable period has started.
        /// </summary>
        long _VentStableSinceTick = -1;
        /// <summary>
        /// Set only by SetVent, and cleared by SetControl when it commands, SetMeasure and
        /// SetExhaust, so a vent entered any other way never converts to measure.
        /// </summary>
        bool _IsVentCommanded;

        /// <summary>
        /// Per frame: once a vent commanded through SetVent has been stable for VentConvertMeasure_DwellSeconds,
        /// the board is put into measure mode (when enabled). A vent or purge step of a board task is left alone.
        /// </summary>
        protected void OnStabilizing()
        {
            // Any failed condition resets the start tick, so the dwell must be continuous. With a
            // dwell of 10 s, a vent that is stable for 7 s and then unstable starts counting again
            // from zero.
            if (!VentConvertMeasure_Enable || !_IsVentCommanded || IsControlTaskRunning || !IsVentingStabled)
            {
                _VentStableSinceTick = -1;
                return;
            }
            long now = Environment.TickCount64;
            // The first qualifying frame records the start; the switch happens on a later frame.
            if (_VentStableSinceTick < 0)
                _VentStableSinceTick = now;
            else if (now - _VentStableSinceTick >= VentConvertMeasure_DwellSeconds * 1000L)
            {
                _VentStableSinceTick = -1;
                // SetMeasure clears _IsVentCommanded, so the conversion happens only once per
                // commanded vent.
                SetMeasure(true);
            }
        }

        bool _AutoZeroEnable;
        bool _AutoZeroDoneInThisVent;
        public int AutoZeroExecutedCount { get; private set; }
        public void SetAutoZeroEnable(bool enable) => _AutoZeroEnable = enable;

        /// <summary>
        /// Per frame: with auto-zero on, a gauge board that has vented to a stable reading inside the zero
        /// limit zeroes once per vent.
        /// </summary>
        protected void OnAutoZeroing()
        {
            // Leaving Vent re-arms auto-zero for the next vent.
            if (Status != ControllerRunningStatus.Vent)
            {
                _AutoZeroDoneInThisVent = false;
                return;
            }
            // All checks must hold on the same frame: auto-zero enabled, not yet done in this
            // vent, venting stable, zero reading stable and the manual-zero condition met.
            if (!_AutoZeroEnable || _AutoZeroDoneInThisVent || !IsVentingStabled || !ZeroSharedStability[ZeroStabilityKey].IsStabled || !IsManaualZeroConditionMatched())
                return;
            // The flag is set before Zero runs, so a failed zero is not retried during the same
            // vent.
            _AutoZeroDoneInThisVent = true;
            AutoZeroExecutedCount++;
            // Zeroes the controlling module at 0 in its own unit.
            Zero(0);
        }

        public bool IsManaualZeroConditionMatched()
        {
            var item = ControllingFunctionItem;
            // Absolute boards, an offline or missing controlling module, no functional item and a
            // NaN tared pressure all rule zeroing out.
            if (PressureType == PressureType.Absolute || !(ControllingModule?.IsOnline ?? false) || item == null || double.IsNaN(TaredPressure_kPa))
                return false;
            // The limit is 5 % of the range's largest absolute value, converted to kPa. For
            // example, a 100 kPa range allows zeroing while the tared pressure is within ±5 kPa.
            return Math.Abs(TaredPressure_kPa) <= PressureUnit.ConverttoKPa(item.InnerRange.MaxAbsValue * ZeroLimitOfFS, item.InnerRange.PUnit);
        }
        const double ZeroLimitOfFS = 0.05;

        /// <summary>Atmosphere from the reference module, else the board's barometer, else 100 kPa.</summary>
        public double GetAtmosphere_kPa_Abs()
        {
            var atm = ATMRefModule;
            // The reference module's value is used only when it is online, its PV is a pressure
            // variable and that value is not NaN.
            if ((atm?.IsOnline ?? false) && atm.Channel.VarMgr.Ref.PV is TPressureVar v && !double.IsNaN(v.Value_kPa))
                return v.Value_kPa;
            var bpm = BoardLiveData?.BPMPressure_kPa_Abs ?? double.NaN;
            // A NaN, zero or negative barometer reading, or no live data at all, falls back to 100
            // kPa.
            return bpm > 0 ? bpm : 100.0;
        }
        #endregion

        #region Front door
        /// <summary>
        /// A value of -1 means no pending door change. _DoorOpened starts false, so the door counts
        /// as closed until an opening has been held.
        /// </summary>
        long _DoorChangedTick = -1;
        bool _DoorPending, _DoorOpened;

        /// <summary>Per frame: a door input must hold FrontDoor_DampingWithMilliseconds before FrontDoorManager sees it.</summary>
        protected void OnFrontDoorDamping(bool isOpened)
        {
            long now = Environment.TickCount64;
            // An input that agrees with the accepted state cancels any pending change, so a brief
            // flicker is discarded.
            if (isOpened == _DoorOpened)
            {
                _DoorChangedTick = -1;
                return;
            }
            // A new pending change, or one that flips direction, restarts the timing.
            if (_DoorChangedTick < 0 || _DoorPending != isOpened)
            {
                _DoorPending = isOpened;
                _DoorChangedTick = now;
            }
            // With a damping of 500 ms, an opening seen at time t is passed on at the first frame
            // from t+500 ms, but only if every frame in between also read open. With a damping of
            // 0, it is passed on at once.
            if (now - _DoorChangedTick >= Feature.FrontDoor_DampingWithMilliseconds)
            {
                _DoorOpened = isOpened;
                _DoorChangedTick = -1;
                FrontDoorManager.Instance.SetFrontDoorOpened(isOpened);
            }
        }
        #endregion

        #region Filters, switch test, abnormal states
        public Dictionary<BoardFilterPMType, Filter> PMFilterDic { get; protected set; } = new Dictionary<BoardFilterPMType, Filter>();
        public bool PMFilterEnable { get; set; }
        /// <summary>
        /// Kept for later use; the loop below also applies the seconds to the filters already in
        /// PMFilterDic.
        /// </summary>
        public int PMFilterSeconds { get; set; } = 1;

        /// <summary>Turns every module filter on or off; the seconds apply when each filter is next configured.</summary>
        public void SetPMFilter(bool enable, int seconds)
        {
            PMFilterEnable = enable;
            PMFilterSeconds = seconds;
            foreach (var filter in PMFilterDic.Values)
            {
                // Only filters already in the dictionary are reconfigured.
                filter.SetConfig(FilterType.Average, double.NaN, 1, seconds);
                filter.Enable = enable;
            }
        }

        /// <summary>Number selecting how the board is polled (gas: 0 always full frames; liquid: 6 control data only).</summary>
        public int LiveDataRunningMode { get; set; }

        public SwitchStatus SwitchStatus { get; private set; } = SwitchStatus.None;
        public SwitchCategory SwitchCategory { get; set; } = SwitchCategory.Null;
        public SwitchActionData SwitchAction { get; } = new SwitchActionData();

        /// <summary>Takes the switch input level (0 off, else on); true when it changed.</summary>
        public bool UpdateSwitchStatus(int signalLevel)
        {
            // Any nonzero level counts as On.
            var status = signalLevel == 0 ? SwitchStatus.Off : SwitchStatus.On;
            if (status == SwitchStatus)
                return false;
            // The first reading, from None, is stored but reported as no change. For example,
            // None→On gives false, On→Off gives true, and Off→Off gives false.
            bool wasKnown = SwitchStatus != SwitchStatus.None;
            SwitchStatus = status;
            return wasKnown;
        }

        /// <summary>Records the pressure (kPa, board type) at which the switch opened or closed, corrected like the display.</summary>
        public void UpdateSwitchActionData(PressureFunctionalItem item, SwitchStatus status, SwitchingValueType valueType, float actionValue_kPa, PressureType pType)
        {
            // The recorded value is corrected for height and tare with the current atmosphere; the
            // raw kPa value is kept beside it.
            double corrected = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(IsLiquidControl, pType, item, actionValue_kPa, GetAtmosphere_kPa_Abs());
            var range = item?.PRange;
            // On records the closing value, any other status the opening value.
            if (status == SwitchStatus.On)
                SwitchAction.SetClosedValue(pType, valueType, corrected, actionValue_kPa, range);
            else
                SwitchAction.SetOpenValue(pType, valueType, corrected, actionValue_kPa, range);
        }

        /// <summary>Active abnormal states by code.</summary>
        public AbnormalCollection ControlAbnormal { get; } = new AbnormalCollection();

        public class AbnormalCollection
        {
            /// <summary>
            /// Keyed by code, so adding an existing code replaces its text. Access is locked
            /// because callers may be on different threads.
            /// </summary>
            readonly Dictionary<int, string> _Items = new Dictionary<int, string>();
            public void Add((int code, string text) item) { lock (_Items) _Items[item.code] = item.text; }
            public void Remove(int code) { lock (_Items) _Items.Remove(code); }
        }
        #endregion

        #region Control tasks
        /// <summary>
        /// Guards _CurrentTask, _CurrentTaskData and _TaskEndTick, which the caller, the task
        /// daemon and IsControlTaskRunning all touch.
        /// </summary>
        readonly object _TaskLock = new object();
        int _LastTaskId;
        ControlTaskData _CurrentTaskData;
        Task<ControlTaskResult> _CurrentTask;
        Thread _TaskDaemon;
        volatile bool _TaskDaemonExit;

        /// <summary>
        /// True only between the start of a task and its completion; a completed task still waiting
        /// for the daemon counts as not running.
        /// </summary>
        public bool IsControlTaskRunning { get { lock (_TaskLock) return _CurrentTask != null && !_CurrentTask.IsCompleted; } }

        /// <summary>Starts a host control task; null while another one runs.</summary>
        public Task<ControlTaskResult> StartNewControlTask(Func<ControlTaskData, ControlTaskResult> func)
        {
            lock (_TaskLock)
            {
                // A task that has completed but not yet been cleared by the daemon does not block
                // a new one; its data is simply replaced.
                if (_CurrentTask != null && !_CurrentTask.IsCompleted)
                    return null;
                // Ids grow by one per started task, so logs can tell runs apart; the func gets
                // this data to check for cancellation.
                var data = new ControlTaskData(++_LastTaskId);
                _CurrentTaskData = data;
                _CurrentTask = Task.Run(() =>
                {
                    // An exception inside the task becomes a Failed_By_Execute result, so the task
                    // itself never ends faulted.
                    try { return func(data); }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                        return new ControlTaskResult(data.TaskId, XResult.Failed_By_Execute);
                    }
                });
                return _CurrentTask;
            }
        }

        /// <summary>Signals the running task to stop and waits up to 5 s for it.</summary>
        public void StopCurrentControlTask()
        {
            Task task;
            lock (_TaskLock)
            {
                task = _CurrentTask;
                // Cancellation is signalled under the lock, but the wait happens outside it, so
                // the daemon and IsControlTaskRunning are not blocked meanwhile.
                _CurrentTaskData?.Cancel();
            }
            // A task stopping itself does not wait on its own completion; the wait is also capped
            // at 5 s.
            if (task != null && Task.CurrentId != task.Id)
                task.Wait(5000);
        }

        /// <summary>The daemon clears the host status one second after a task ends.</summary>
        public void StartControlTaskDaemon()
        {
            // The exit flag is cleared first, so a call after StopControlTaskDaemon signalled
            // exit, and before the thread was dropped, keeps the existing thread running.
            _TaskDaemonExit = false;
            if (_TaskDaemon != null) return;
            _TaskDaemon = new Thread(() =>
            {
                while (!_TaskDaemonExit)
                {
                    // About ten checks a second, each needing the task to have ended 1000 ms
                    // earlier.
                    Thread.Sleep(100);
                    CheckControlTaskFinished(1000);
                }
            }) { IsBackground = true, Name = "ControlTaskDaemon" };
            _TaskDaemon.Start();
        }

        public void StopControlTaskDaemon()
        {
            // The running task is stopped first, then the thread is told to exit and given up to
            // 500 ms. The host status is cleared at the end even if a task result was never
            // logged.
            StopCurrentControlTask();
            _TaskDaemonExit = true;
            _TaskDaemon?.Join(500);
            _TaskDaemon = null;
            _IsHostStatus = false;
        }

        long _TaskEndTick = -1;
        /// <summary>Once the current task has ended for holdMilliseconds, logs its result and gives the status back to the board.</summary>
        protected void CheckControlTaskFinished(int holdMilliseconds)
        {
            // For example, a task that completes at time t is noticed by the next daemon check
            // within about 100 ms, which records the end tick. The first check at least 1000 ms
            // after that clears it, so the host status stays visible for about a second.
            lock (_TaskLock)
            {
                if (_CurrentTask == null || !_CurrentTask.IsCompleted)
                    return;
                long now = Environment.TickCount64;
                if (_TaskEndTick < 0)
                    _TaskEndTick = now;
                if (now - _TaskEndTick < holdMilliseconds)
                    return;
                // Reading Result here does not block, because the task has completed, and the task
                // body catches exceptions.
                LogHelper.Info($"Control task {_CurrentTask.Result.TaskId}: {_CurrentTask.Result.Result}");
                _CurrentTaskData.Dispose();
                _CurrentTask = null;
                _CurrentTaskData = null;
                _TaskEndTick = -1;
                _IsHostStatus = false;
            }
        }

        PressureChangeRateCalculator _PressureChangeRateCalculator;
        System.Threading.Timer _PressureChangeTimer;
        /// <summary>
        /// Created on first use, with 60 passed to the constructor.
        /// </summary>
        public PressureChangeRateCalculator PressureChangeCalculator => _PressureChangeRateCalculator ??= new PressureChangeRateCalculator(60);

        /// <summary>Samples the filtered pressure and status every 100 ms for the change-rate calculator.</summary>
        public void StartPressureChangeCalculatorUpdateTimer()
        {
            // A second start is ignored while the timer exists.
            if (_PressureChangeTimer != null) return;
            // The first sample is taken at once and then every 100 ms on thread-pool threads.
            _PressureChangeTimer = new System.Threading.Timer(_ => PressureChangeCalculator.AddSample(FilteredPressure_kPa, Status), null, 0, 100);
        }

        public void StopPressureChangeCalculatorUpdateTimer()
        {
            _PressureChangeTimer?.Dispose();
            _PressureChangeTimer = null;
        }
        #endregion

        #region Commands
        /// <summary>Sends the target (or only keeps it when IsStartControl is false) and records it in TargetParams.</summary>
        public XResult SetControl(TargetSettings targetSettings, VentSettings ventSettings)
        {
            // Status is copied into a local, because SetTarget needs a ref; the status it reports
            // is then discarded.
            var status = Status;
            return SetTarget(targetSettings, ventSettings, ref status) ? XResult.Success : XResult.Failed_By_Execute;
        }

        public bool SetControlInnerTarget(TargetSettings targetSettings, VentSettings ventSettings, ref ControllerRunningStatus ctrlStatus)
            => SetTarget(targetSettings, ventSettings, ref ctrlStatus);

        bool SetTarget(TargetSettings ts, VentSettings vs, ref ControllerRunningStatus ctrlStatus)
        {
            // An internal kPa target wins when it is not NaN. Otherwise the nominal target is
            // converted, so a nominal 1 bar becomes 100 kPa.
            double target_kPa = double.IsNaN(ts.InternalTargetPressure_kPa) ? UnitConvertToKPa(ts.NominalTargetPressure, ts.NominalTargetPressureUnit) : ts.InternalTargetPressure_kPa;
            // The board is commanded when control is asked to start or is already running, so a
            // new target while controlling is sent at once. Otherwise the target is only stored.
            if (ts.IsStartControl || Status == ControllerRunningStatus.Control)
            {
                // When the command fails, nothing in TargetParams changes.
                if (!ControlCommands.SetToControl((float)target_kPa, (float)ts.ControlSlewRate.SlewRate_kPa_sec_ForControlCommand))
                    return false;
                ctrlStatus = ControllerRunningStatus.Control;
                // Controlling ends any commanded vent, which stops the vent-to-measure conversion.
                _IsVentCommanded = false;
            }
            // The previous settings are kept before the new ones are stored, including when no
            // command was sent.
            TargetParams.LastTargetSettings = TargetParams.TargetSettings;
            TargetParams.TargetSettings = ts;
            TargetParams.PType = PressureType;
            TargetParams.InternalTargetPressure_KPa = target_kPa;
            TargetParams.UpdateNominalPressure(ts.NominalTargetPressureUnit, ts.NominalTargetPressure);
            return true;
        }

        public bool SetMeasure(bool saveStatus)
        {
            // Clearing the flag stops OnStabilizing from converting again.
            _IsVentCommanded = false;
            return ControlCommands.SetToMeasure(saveStatus);
        }

        public bool SetVent(VentSettings ventSettings)
        {
            if (!ControlCommands.SetToVent(ventSettings))
                return false;
            // The flag is set only after the board accepted the vent, so a failed vent never
            // converts to measure.
            _IsVentCommanded = true;
            // The stored target is moved to the vent point only when a nominal target exists.
            if (TargetParams.NominalTargetPressureUnit != null)
                TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
            return true;
        }

        /// <summary>Moves the kept target to the vent point without commanding the board.</summary>
        public bool SetVentUpdataTargetInfo(VentSettings ventSettings)
        {
            // Without a nominal target there is nothing to move, so it reports false.
            if (TargetParams.NominalTargetPressureUnit == null)
                return false;
            TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
            return true;
        }

        public bool SetExhaust()
        {
            // An exhaust ends any commanded vent as well.
            _IsVentCommanded = false;
            return ControlCommands.SetToExhaust();
        }

        /// <summary>Zeroes the controlling module at value (in its unit).</summary>
        public bool Zero(double value)
        {
            var cmds = ControllingModule?.PMCommands;
            // Fails without sending when the controlling module is offline or has no commands.
            return ControllingModule?.IsOnline == true && cmds != null && cmds.Zero(value);
        }
        #endregion

        #region Units
        /// <summary>
        /// These overloads wrap Units.Convert; the float overload converts through double and casts
        /// the result back.
        /// </summary>
        public double UnitConvert(double value, Unit from, Unit to) => Units.Convert(value, from, to);
        public float UnitConvert(float value, Unit from, Unit to) => (float)Units.Convert(value, from, to);
        public double UnitConvertToKPa(double value, Unit from) => Units.Convert(value, from, PressureUnit.kPa);
        public double UnitConvertFromKPa(double value_kPa, Unit to) => Units.Convert(value_kPa, PressureUnit.kPa, to);
        #endregion

        #region Identity
        /// <summary>
        /// Both versions come from Feature, so they change only when SetFeature installs a new one.
        /// </summary>
        public XVersion FirmwareVersion => Feature.FirmwareVersion;
        public XHardwareVersion HardwareVersion => Feature.HardwareVersion;
        public string SerialNumber { get; private set; } = string.Empty;

        /// <summary>
        /// The cached SerialNumber changes only when a non-empty serial number was read.
        /// </summary>
        public bool GetSerialNumber(out string serialNumber)
        {
            bool ok = ReadSerialNumber(ControlCommands.Commands.Dispatcher, out serialNumber);
            if (ok) SerialNumber = serialNumber;
            return ok;
        }

        public bool SetSerialNumber(string serialNumber)
        {
            // An empty value is rejected without sending, and a missing or failed reply leaves the
            // cached serial number unchanged.
            if (string.IsNullOrEmpty(serialNumber)
                || ExecuteText(ControlCommands.Commands.Dispatcher, SetSerialNumberCode, System.Text.Encoding.ASCII.GetBytes(serialNumber)) == null)
                return false;
            SerialNumber = serialNumber;
            return true;
        }

        /// <summary>Sends a whole telegram given in hex and gives back the reply telegram's bytes (null without one).</summary>
        public byte[] TransparentBoard(string cmd)
        {
            // Every character that is not a hex digit is dropped, so "01 0A-ff" gives the bytes 01
            // 0A FF. A lone trailing digit is ignored, because the length is halved with integer
            // division.
            var hex = new string(cmd.Where(Uri.IsHexDigit).ToArray());
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            // The bytes must form a whole telegram; the reply's full telegram is returned, or null
            // when there is no reply telegram.
            return (ControlCommands.Commands.Dispatcher.Execute(new iCppiTelegram(bytes)) as iCppiTelegram)?.Telegram;
        }
        #endregion
    }
}

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>Named values of ControlBoard.LiveDataRunningMode.</summary>
    public static class LiveDataRunningMode
    {
        /// <summary>
        /// These are aliases: Inactive and Stop share 0, and Active, Start and LoggingLive share 1.
        /// </summary>
        public const int Inactive = 0, Stop = 0;
        public const int Active = 1, Start = 1, LoggingLive = 1;
        /// <summary>
        /// Per LiveDataRunningMode's description, 6 makes a liquid board poll control data only.
        /// </summary>
        public const int LoggingCtrllingObjectPressure = 6;
    }
}
