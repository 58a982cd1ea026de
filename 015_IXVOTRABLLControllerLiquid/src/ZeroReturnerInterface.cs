/*
 * Drives the board's external vent valve as a digital output: SetStatus opens it fully or closes
 * it. While the controller is in UpStarting, Execute runs a timed sequence: full open for 2 s,
 * then the low-power ratio for up to 60 s, then closed. That sequence runs on its own task and can
 * be cut short through _LowPowerExitEvent, with state and board writes serialized on _LockingObj.
 * With CPS automatic checking enabled, a long-running task switches between a manual-off mode and
 * a medium-specific ZeroReturnerRunningMode by CPS online state; otherwise the gas-liquid
 * separator setting picks the mode.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.Platform;
using System.Threading;
using System.Threading.Tasks;

namespace IXVOTRA.BLL.Controller.Liquid
{
    /// <summary>
    /// CPS零位回升阀接口，负责控制零位回升阀的开关
    /// </summary>
    public class ZeroReturnerInterface : DOInterface
    {
        /// <summary>
        /// 零位回升阀执行情况
        /// </summary>
        public enum ZeroReturnerRunningState
        {
            /// <summary>
            /// 零位回升阀未运行
            /// </summary>
            Stopped = 0,
            /// <summary>
            /// 零位回升阀正常打开中
            /// </summary>
            RunningNormal,
            /// <summary>
            /// 零位回升阀低功耗模式持续打开中
            /// </summary>
            RunningLowPower,
        }

        /// <summary>
        /// Manual mode with the switch off, shared by all instances; it is passed to the base
        /// constructor and used whenever the CPS is not treated as connected.
        /// </summary>
        private static readonly ManualRunningMode _CPSNonconnectedRunningMode = new ManualRunningMode(Obdalio.Core.Switch.SwitchStatus.Off);
        /// <summary>
        /// Disabled with Change(-1, -1) on every stop path; when it fires, OutPutLowPowerTimer_Tick
        /// does the same Normal-to-LowPower step as the task.
        /// </summary>
        private System.Threading.Timer _LowPowerTimer;
        /// <summary>
        /// Relies on enum order: RunningNormal and RunningLowPower compare at or above
        /// RunningNormal, while Stopped (0) does not.
        /// </summary>
        private bool IsRunning
        {
            get { return _RunningState >= ZeroReturnerRunningState.RunningNormal; }
        }

        /// <summary>
        /// 液体控制器实例
        /// </summary>
        public LiquidController Controller { get; private set; }
        /// <summary>
        /// Reads back the ratio the board reports, not the last value written. It is 0 with no
        /// controller, which GetStatus reports as closed.
        /// </summary>
        private float ExternlVentValveOpendRatio
        {
            get
            {
                if (Controller != null)
                {
                    //使用CPS开度输出
                    return Controller.Board.BoardLiveData.ExternalVentValveOpendRatio;
                }
                return 0;
            }
        }

        private bool IsAutomaticChecking
        {
            get => ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable;
        }

        /// <summary>
        /// 低功耗随眠情况下，零位回升阀的期望开度
        /// </summary>
        public float _ValveOpenedRatioInLowPowerState = 0.8f;
        /// <summary>
        /// Manual-reset, so one Set wakes whichever wait in OutPutLowPowerTask is pending and stays
        /// signalled; it is reset only when Execute starts a new sequence.
        /// </summary>
        private System.Threading.ManualResetEvent _LowPowerExitEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// True while no sequence is started. Execute starts one only when this is true and clears
        /// it; only the stop paths set it back, so a sequence that ends by itself after 60 s is not
        /// restarted until the controller leaves UpStarting.
        /// </summary>
        private bool _LowPowerExitFlag = true;
        private volatile ZeroReturnerRunningState _RunningState = ZeroReturnerRunningState.Stopped;
        private object _LockingObj = new object();
        private ZeroReturnerRunningMode _CPSConnectedRunningMode = null;
        private Task _AutomaticCheckingTask = null;
        /// <summary>
        /// Auto-reset, so each Set is consumed by one WaitOne in the checking loop and a restarted
        /// task does not see an old stop signal.
        /// </summary>
        private AutoResetEvent _TaskExitEvent = null;

        /// <summary>
        /// 构造CPS零位回升阀接口
        /// </summary>
        /// <param name="controller"></param>
        public ZeroReturnerInterface(LiquidController controller) : base(-1, "CPS", _CPSNonconnectedRunningMode)
        {
            // The controller and timer must exist before SetRunningMode, which returns false
            // without a controller and may call _LowPowerTimer.Change. The handler is then run
            // once directly so the mode and task match the current setting.
            this.Controller = controller;
            _LowPowerTimer = new System.Threading.Timer(OutPutLowPowerTimer_Tick);
            SetRunningMode(_CPSNonconnectedRunningMode);
            ExtendInterfaceService.Instance.OnCPSAutomaticCheckingEnableChangedEvent += Instance_OnCPSAutomaticCheckingEnableChangedEvent;
            Instance_OnCPSAutomaticCheckingEnableChangedEvent(IsAutomaticChecking);
        }

        private void Instance_OnCPSAutomaticCheckingEnableChangedEvent(bool cpsAutomaticCheckingEnable)
        {
            // Defaults to oil at 60 kPa when there is no controller; otherwise the limit comes
            // from the control option for the controller's medium.
            PressureMedium medium = PressureMedium.Oil;
            double limitPressurekPa = 60;
            if (Controller != null)
            {
                medium = Controller.Feature.Medium;
                if (medium == PressureMedium.Oil)
                {
                    limitPressurekPa = Controller.ControlOption.OilZeroReturnerLimitPressurekPa;
                }
                else
                {
                    limitPressurekPa = Controller.ControlOption.WaterZeroReturnerLimitPressurekPa;
                }
            }
            _CPSConnectedRunningMode = new ZeroReturnerRunningMode(
                        ZeroReturnerOption.GetDefaultOption(medium, limitPressurekPa));

            // When enabled, the checking task picks the mode from CPS status. When disabled, the
            // task is stopped first, blocking until it exits, and the mode is fixed by whether the
            // gas-liquid separator is enabled.
            if (cpsAutomaticCheckingEnable)
            {
                StartCPSAutomaticCheckingTask();
            }
            else
            {
                StopCPSAutomaticCheckingTask();
                if (Controller != null && Controller.ControlOption.GasLiquidSeparatorOption.Enable) //连接了气液分离器
                    SetRunningMode(_CPSConnectedRunningMode);
                else //未连接气液分离器
                    SetRunningMode(_CPSNonconnectedRunningMode);
            }
        }

        /// <summary>
        /// 开启CPS自动检测任务
        /// </summary>
        public void StartCPSAutomaticCheckingTask()
        {
            // A second start while a task exists does nothing; the exit event is created once and
            // reused across restarts.
            if (_AutomaticCheckingTask == null)
            {
                if (_TaskExitEvent == null)
                    _TaskExitEvent = new AutoResetEvent(false);
                _AutomaticCheckingTask = new Task(() =>
                {               
                    while (true)
                    {
                        if (_RunningState == ZeroReturnerRunningState.Stopped)
                        {
                            lock (_LockingObj)
                            {
                                if (_RunningState == ZeroReturnerRunningState.Stopped)
                                {
                                    if (!GetStatus())
                                    {
                                        // The CPS online state is sampled twice 100 ms apart, and
                                        // the mode changes only if the valve is still closed and
                                        // both samples agree. The 100 ms wait holds _LockingObj,
                                        // so locked callers such as SetStatus wait meanwhile.
                                        bool isCPSConnectedBefore = InterfaceManager.IsCPSOnline();

                                        if (_TaskExitEvent.WaitOne(100))
                                            break;
                                        
                                        if (!GetStatus())
                                        {
                                            bool isCPSConnectedAfter = InterfaceManager.IsCPSOnline();
                                            if (isCPSConnectedBefore == isCPSConnectedAfter)
                                            {
                                                BaseRunningMode runningMode = _CPSNonconnectedRunningMode;

                                                if (isCPSConnectedBefore && _CPSConnectedRunningMode != null)
                                                {
                                                    runningMode = _CPSConnectedRunningMode;
                                                }
                                                // Compares Mode values, not instances, so a rebuilt
                                                // _CPSConnectedRunningMode with the same Mode is not
                                                // applied again.
                                                if (RunningMode == null || (RunningMode != null && RunningMode.Mode != runningMode.Mode))
                                                {
                                                    SetRunningMode(runningMode);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Polls every 1 s while stopped and every 3 s while a sequence runs;
                        // either wait ends at once when a stop is signalled.
                        int waitInterval = 1000;
                        if (_RunningState != ZeroReturnerRunningState.Stopped)
                            waitInterval = 3000;

                        if (_TaskExitEvent.WaitOne(waitInterval))
                            break;
                    }
                }, TaskCreationOptions.LongRunning);
                _AutomaticCheckingTask.Start();
            }
        }

        /// <summary>
        /// 停止CPS自动检测任务
        /// </summary>
        public void StopCPSAutomaticCheckingTask()
        {
            // Signals the loop and blocks until it reaches a wait and exits. Disposing and
            // clearing the field lets StartCPSAutomaticCheckingTask create a fresh task.
            if (_AutomaticCheckingTask != null)
            {
                _TaskExitEvent?.Set();
                _AutomaticCheckingTask.Wait();
                _AutomaticCheckingTask.Dispose();
                _AutomaticCheckingTask = null;
            }
        }

        /// <summary>
        /// Callers already hold _LockingObj, and the nested lock is reentrant for the same thread.
        /// Returns false with no controller, otherwise the board command's result.
        /// </summary>
        private bool SetControllerBoardExternalVentValveOpenedRatio(bool isControledByHost, float ratio)
        {
            lock (_LockingObj)
            {
                if (Controller != null)
                {
                    return Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio(isControledByHost, ratio);
                }
                return false;
            }
        }

        /// <summary>
        /// 获取零位回升阀开度
        /// </summary>
        /// <returns>True表示开打，false表示关闭</returns>
        public override bool GetStatus()
        {
            // Any nonzero reported ratio counts as open, including the low-power ratio.
            return ExternlVentValveOpendRatio != 0;
        }

        /// <summary>
        /// 设置零位回升阀开度
        /// </summary>
        /// <param name="isOn">True开打，false关闭</param>
        /// <returns>True表示操作成功，False表示操作失败</returns>
        public override bool SetStatus(bool isOn)
        {
            lock (_LockingObj)
            {
                if (Controller != null)
                {
                    float ratio = (isOn ? 1 : 0);
                    return SetControllerBoardExternalVentValveOpenedRatio(true, ratio);
                }
                return false;
            }
        }

        /// <summary>
        /// 设置运行模式
        /// </summary>
        /// <param name="runningMode">运行模式</param>
        /// <returns>True表示操作成功，False表示操作失败</returns>
        public override bool SetRunningMode(BaseRunningMode runningMode)
        {
            if (Controller == null)
                return false;
            lock (_LockingObj)
            {
                bool result = false;

                // Computed before the base call: true when there was no previous mode, otherwise
                // true only if the Mode value differs.
                bool isRunningModeChanged = true;
                if (RunningMode != null)
                    isRunningModeChanged = !(RunningMode.Mode == runningMode.Mode);

                // Only Manual and Time modes are passed to the base; for any other mode this
                // method returns false.
                if (runningMode.Mode == ExtendInterfaceRunningMode.Manual || runningMode.Mode == ExtendInterfaceRunningMode.Time)
                {
                    result = base.SetRunningMode(runningMode);
                }

                // Checked against RunningMode after the base call. Switching into Manual aborts
                // any sequence: it stops the timer, wakes the task so it returns, closes the valve
                // and marks the state Stopped.
                if (isRunningModeChanged && RunningMode?.Mode == ExtendInterfaceRunningMode.Manual)
                {
                    _LowPowerTimer.Change(-1, -1);
                    lock (_LockingObj)
                    {
                        _LowPowerExitFlag = true;
                        _LowPowerExitEvent.Set();
                        SetStatus(false);
                        _RunningState = ZeroReturnerRunningState.Stopped;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 运行零位回升阀
        /// </summary>
        /// <param name="controller">液体泵控制器</param>
        public override void Execute(BaseController controller)
        {
            // Does nothing unless auto-execution is on and the current mode is a
            // ZeroReturnerRunningMode.
            if (!IsAutoExecute)
                return;

            if (RunningMode is ZeroReturnerRunningMode)
            {
                ControllerRunningStatus controllerStatus = controller.Status;
                // While running, leaving UpStarting ends the sequence: the valve closes, and the
                // set event makes OutPutLowPowerTask return from its current wait without further
                // writes.
                if (IsRunning)
                {
                    if (controllerStatus != ControllerRunningStatus.UpStarting) //此时已排压成功，结束泄压阀运行
                    {
                        lock (_LockingObj)
                        {
                            _LowPowerTimer.Change(-1, -1);
                            SetStatus(false);
                            _RunningState = ZeroReturnerRunningState.Stopped;
                            _LowPowerExitFlag = true;
                            _LowPowerExitEvent.Set();
                        }
                    }
                }
                else //零位回升阀未打开
                {
                    if (controllerStatus == ControllerRunningStatus.UpStarting)
                    {
                        if (RunningMode.IsActive(controller))
                        {
                            lock (_LockingObj)
                            {
                                // The flag ensures only one OutPutLowPowerTask is started per
                                // UpStarting phase.
                                if (_LowPowerExitFlag)
                                {
                                    _LowPowerExitFlag = false;
                                    _LowPowerExitEvent.Reset();
                                    _ = Task.Run(OutPutLowPowerTask);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside UpStarting with no sequence running, a valve left open is closed
                        // and the flag is reset so the next UpStarting can start a sequence. This
                        // branch does not take the lock.
                        if (GetStatus())
                            SetStatus(false);
                        _LowPowerExitFlag = true;
                        _LowPowerExitEvent.Set();
                        _RunningState = ZeroReturnerRunningState.Stopped;
                    }
                }
            }
        }

        private void OutPutLowPowerTimer_Tick(object state)
        {
            lock (_LockingObj)
            {
                if (_RunningState == ZeroReturnerRunningState.RunningNormal)
                {
                    SetControllerBoardExternalVentValveOpenedRatio(true, _ValveOpenedRatioInLowPowerState);
                    _RunningState = ZeroReturnerRunningState.RunningLowPower;
                }
            }
        }

        /// <summary>
        /// With the initial ratio of 0.8, the timeline is: t=0 open at 1, t=2 s set to 0.8, t=62 s
        /// closed and Stopped. A Set of the exit event during either wait ends the task with no
        /// further writes, leaving the closing to whoever signalled it.
        /// </summary>
        private void OutPutLowPowerTask()
        {
            lock (_LockingObj)
            {
                //升压前打开泄压阀100%2s或60s
                _RunningState = ZeroReturnerRunningState.RunningNormal;
                SetStatus(true);
            }
            if (_LowPowerExitEvent.WaitOne(2000))
            {
            }
            //进入见面时间
            else
            {
                lock (_LockingObj)
                {
                    SetControllerBoardExternalVentValveOpenedRatio(true, _ValveOpenedRatioInLowPowerState);
                    _RunningState = ZeroReturnerRunningState.RunningLowPower;
                }
                //保持60s打开
                if (_LowPowerExitEvent.WaitOne(60000))
                {
                    return;
                }
                // Reached only when the full 60 s pass without a signal; _LowPowerExitFlag stays
                // false here.
                lock (_LockingObj)
                {
                    SetStatus(false);
                    _RunningState = ZeroReturnerRunningState.Stopped;
                }
            }
        }
    }
}
