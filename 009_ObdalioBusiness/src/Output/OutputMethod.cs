/*
 * Drives an output device toward a target on a background polling thread. StartOutput stores the
 * parameters, sets the state to Start and releases the thread. The thread then tries the device's
 * start call up to three times, and once it succeeds it switches to Executing. In Executing it
 * watches the device's stable flag roughly every 500 ms: a rise in stability stops the timeout
 * timer and starts the dwell timer, and a fall does the reverse. When either timer fires, it
 * pauses the thread and invokes the arrival or timeout callback. Dispose stops the timers and the
 * thread.
 */
using System;
using System.Linq;
using System.Threading;
using Obdalio.Core;

namespace Obdalio.Business.Output
{
    /// <summary>
    /// 具体输出方法类
    /// </summary>
    public class OutputMethod : IDisposable
    {
        /// <summary>
        /// Guards against running Dispose twice.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 输出状态类型
        /// </summary>
        public enum OutputState
        {
            /// <summary>
            /// 未定义状态
            /// </summary>
            Unkown,

            /// <summary>
            /// 开始启动输出
            /// </summary>
            Start,

            /// <summary>
            /// 输出正在执行过程中
            /// </summary>
            Executing
        }

        /// <summary>
        /// 输出设备
        /// </summary>
        public IOutputable Output { get; private set; }

        private Timer _OutputTimeoutTimer = null;
        private Timer _OutputDwellTimer = null;
        /// <summary>
        /// The polling event is only set during shutdown. In normal operation it just limits the
        /// loop to about one pass per 500 ms.
        /// </summary>
        private AutoResetEvent _ThreadPollingEvent = null;
        /// <summary>
        /// Manual-reset gate for the loop. Set means the loop runs and reset means it blocks. Timer
        /// ticks, StopOutput and RefreshOutput close it.
        /// </summary>
        private ManualResetEvent _ThreadWaitingEvent = null;
        private Thread _OutputThread = null;
        private bool _ExitThreadFlag = false;
        private OutputMethodParam _Param = OutputMethodParam.Empty;
        /// <summary>
        /// Every state change also resets the retry counter, so each new Start gets a fresh set of
        /// three attempts.
        /// </summary>
        private OutputState InnerOutputState { get { return _InnerOutputState; } set { _InnerOutputState = value; _StartOutputRetry = 0; } }
        private int _StartOutputRetry = 0;
        private OutputState _InnerOutputState = OutputState.Unkown;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="outputable"></param>
        public OutputMethod(IOutputable outputable)
        {
            this.Output = outputable;
            Initialize();
        }

        private void Initialize()
        {
            // Timers are created idle. They only fire after Change is called with a due time.
            if (_OutputTimeoutTimer == null) _OutputTimeoutTimer = new Timer(OutputTimeoutTimer_Tick);
            if (_OutputDwellTimer == null) _OutputDwellTimer = new Timer(OutputDwellTimer_Tick);
            if (_ThreadPollingEvent == null) _ThreadPollingEvent = new AutoResetEvent(false);
            if (_ThreadWaitingEvent == null) { _ThreadWaitingEvent = new ManualResetEvent(false); _ThreadWaitingEvent.Reset(); }
            if (_OutputThread == null)
            {
                _OutputThread = new Thread(OnOutputRunning);
                _OutputThread.IsBackground = true;
            }
            // The thread starts at construction time, then blocks at once on the closed waiting
            // event.
            _OutputThread.Start();
        }

        private void Uninitialize()
        {
            _OutputTimeoutTimer?.Dispose();
            _OutputTimeoutTimer = null;
            _OutputDwellTimer?.Dispose();
            _OutputDwellTimer = null;
            // The exit flag, state reset and event signals let a blocked loop wake up and see the
            // flag. Join then waits up to one second before the events are disposed.
            _ExitThreadFlag = true;      //退出处理循环
            InnerOutputState = OutputState.Unkown;     //结束处理中的处理
            _ThreadPollingEvent?.Set();    //通知处理循环继续，以退出处理循环
            _ThreadWaitingEvent?.Set();    //通知处理循环继续，以退出处理循环
            _OutputThread?.Join(1000);
            _OutputThread = null;
            _ThreadPollingEvent?.Dispose();
            _ThreadPollingEvent = null;
            _ThreadWaitingEvent?.Dispose();
            _ThreadWaitingEvent = null;
        }

        private void OnOutputRunning()
        {
            bool oldStableState = false;
            while (!_ExitThreadFlag)
            {
                // Blocks while the gate is closed, then reads the state on each pass.
                _ThreadWaitingEvent?.WaitOne();     //等待外部通知

                switch (InnerOutputState)
                {
                    case OutputState.Start:
                        // The post-increment makes counts 0, 1 and 2 pass, so there are three
                        // attempts. After that the loop stays in Start, doing nothing, until the
                        // state is set again.
                        if (_StartOutputRetry++ < 3)
                        {
                            if (Output.StartOuput(_Param.TargetUnit, _Param.TargetValue))
                            {
                                // Clearing the old flag makes the first pass in Executing treat a
                                // stable device as a new rise, which starts the dwell timer.
                                oldStableState = false;
                                StartOutputTimeoutTimer();
                                InnerOutputState = OutputState.Executing;
                            }
                        }
                        break;

                    case OutputState.Executing:
                        // Timers react only to changes of the flag, not to its level. A device
                        // that stays stable keeps a single dwell countdown running.
                        var curStableState = Output.IsTargetStabled;
                        if (curStableState != oldStableState)
                        {
                            oldStableState = curStableState;
                            if (curStableState)
                            {
                                //达到工作点之内
                                StopOutputTimeoutTimer();
                                StartOutputDwellTimer();
                            }
                            else
                            {
                                //超出工作点之外
                                StopOutputDwellTimer();
                                StartOutputTimeoutTimer();
                            }
                        }
                        break;

                    default:
                        break;
                }

                _ThreadPollingEvent?.WaitOne(500);      //控制处理循环频率
            }
        }

        /// <summary>
        /// 启动输出超时计时器
        /// </summary>
        private void StartOutputTimeoutTimer()
        {
            if (_Param.IsTimeoutMillisecondsValid)
            {
                // A non-positive timeout disables the timer. The constructor default of -1 falls
                // into that case.
                _OutputTimeoutTimer?.Change(_Param.TimeoutMilliseconds, Timeout.Infinite);
            }
        }

        /// <summary>
        /// 停止输出超时计时器
        /// </summary>
        private void StopOutputTimeoutTimer()
        {
            _OutputTimeoutTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 输出超时计时器到期事件
        /// </summary>
        /// <param name="state"></param>
        private void OutputTimeoutTimer_Tick(object state)
        {
            // Closes the gate before the callback, so the loop stops polling while the callback
            // handles the timeout.
            _ThreadWaitingEvent?.Reset();
            _Param.OnTargetArriveTimeout?.Invoke(this, _Param);
        }

        /// <summary>
        /// 启动输出稳定后的驻留计时器
        /// </summary>
        private void StartOutputDwellTimer()
        {
            // One-shot countdown. If stability is lost before it expires, StopOutputDwellTimer
            // cancels it.
            _OutputDwellTimer?.Change(_Param.DwellTimeMillseconds, Timeout.Infinite);
        }

        /// <summary>
        /// 停止输出稳定后的驻留计时器
        /// </summary>
        private void StopOutputDwellTimer()
        {
            _OutputDwellTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 输出稳定后的驻留计时器到期事件
        /// </summary>
        /// <param name="state"></param>
        private void OutputDwellTimer_Tick(object state)
        {
            // Pauses the loop before reporting arrival, just as the timeout tick does.
            _ThreadWaitingEvent?.Reset();
            _Param.OnTargetArrived?.Invoke(this, _Param);
        }

        /// <summary>
        /// 开始启动输出
        /// </summary>
        /// <param name="param"></param>
        public void StartOutput(OutputMethodParam param)
        {
            // Replaces the parameters before the state change and the gate release, so the thread
            // reads the new target.
            _Param = param;
            InnerOutputState = OutputState.Start;
            _ThreadWaitingEvent?.Set();
        }

        /// <summary>
        /// 已经执行过一次输出线性度序列自动触发第二次输出
        /// </summary>
        public void RestartOutput()
        {
            // Reuses the parameters from the last StartOutput. It only restarts the state machine
            // with fresh retries.
            InnerOutputState = OutputState.Start;
            _ThreadWaitingEvent?.Set();
        }

        /// <summary>
        /// 停止输出
        /// </summary>
        public void StopOutput()
        {
            // Closes the gate and cancels both timers before telling the device to stop. The state
            // value is left unchanged.
            _ThreadWaitingEvent?.Reset();
            StopOutputTimeoutTimer();
            StopOutputDwellTimer();
            Output.StopOutput();
        }

        /// <summary>
        /// 刷新输出
        /// </summary>
        public void RefreshOutput()
        {
            // Same pause and timer cancel as StopOutput, but the device itself is not stopped.
            _ThreadWaitingEvent?.Reset();
            StopOutputTimeoutTimer();
            StopOutputDwellTimer();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Uninitialize();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer passes false, so Uninitialize does not run on this path. Only an explicit
        /// Dispose stops the timers and the thread.
        /// </summary>
        ~OutputMethod()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// 输出方法参数
    /// </summary>
    public class OutputMethodParam
    {
        /// <summary>
        /// 空的目标对象
        /// </summary>
        public readonly static OutputMethodParam Empty = new OutputMethodParam(Unit.Empty, Double.NaN, new OutputOption(100, 10), 10, null);

        /// <summary>
        /// 目标值的单位
        /// </summary>
        public Unit TargetUnit { get; set; }
        /// <summary>
        /// 目标值
        /// </summary>
        public double TargetValue { get; set; }
        /// <summary>
        /// 输出选项
        /// </summary>
        public OutputOption Option { get; set; }
        /// <summary>
        /// 输出达到目标时间，到此时间以后仍稳定及执行达到目标回调
        /// </summary>
        public int DwellTimeMillseconds { get; set; }
        /// <summary>
        /// 输出达到目标事件回调，当输出达到目标后，滞留指定时间后回调
        /// </summary>
        public Action<OutputMethod, OutputMethodParam> OnTargetArrived { get; set; }
        /// <summary>
        /// 输出达到目标超时时间，超过此时间会触发超时回调
        /// </summary>
        public int TimeoutMilliseconds { get; set; }

        /// <summary>
        /// 输出超时时间设定值是否有效
        /// </summary>
        public bool IsTimeoutMillisecondsValid { get => TimeoutMilliseconds != -1 && TimeoutMilliseconds > 0; }

        /// <summary>
        /// 输出达到目标超时回调，输出在超时时间内未稳定到达目标时回调
        /// </summary>
        public Action<OutputMethod, OutputMethodParam> OnTargetArriveTimeout { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OutputMethodParam() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="targetUnit"></param>
        /// <param name="targetValue"></param>
        /// <param name="option"></param>
        /// <param name="dwellTimeMilliseconds"></param>
        /// <param name="onTargetArrived"></param>
        public OutputMethodParam(Unit targetUnit, double targetValue, OutputOption option, int dwellTimeMilliseconds, Action<OutputMethod, OutputMethodParam> onTargetArrived)
        {
            // TimeoutMilliseconds is -1 and OnTargetArriveTimeout is null by default. Callers set
            // them afterwards to enable the timeout path.
            this.TargetUnit = targetUnit;
            this.TargetValue = targetValue;
            this.Option = option;
            this.DwellTimeMillseconds = dwellTimeMilliseconds;
            this.OnTargetArrived = onTargetArrived;
            TimeoutMilliseconds = -1;
            OnTargetArriveTimeout = null;
        }
    }

    /// <summary>
    /// 输出选项类
    /// </summary>
    public class OutputOption
    {
        /// <summary>
        /// 目标偏差。目标值的偏差设置范围，输出达到此偏差范围内就能滞留计时稳定。
        /// </summary>
        public double TargetDeviation { get; private set; }
        /// <summary>
        /// 稳定性指标。用于判断输出是否稳定，越大越严格。
        /// </summary>
        public double Stability { get; private set; }
        /// <summary>
        /// 稳定性滞留时间。输出达到目标偏差范围，且输出的变化率小于稳定性指标，达到此时间，就认为输出稳定，就会触发到达目标事件。
        /// </summary>
        public int StabilityTimeSeconds { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="targetDeviation"></param>
        /// <param name="stability"></param>
        /// <param name="stabilityTimeSeconds"></param>
        public OutputOption(double targetDeviation, double stability, int stabilityTimeSeconds)
        {
            // The two-argument overload passes stability as both TargetDeviation and Stability.
            // The shared Empty parameters therefore use 100 for both, with 10 seconds.
            TargetDeviation = targetDeviation;
            Stability = stability;
            StabilityTimeSeconds = stabilityTimeSeconds;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stability"></param>
        /// <param name="stabilityTimeSeconds"></param>
        public OutputOption(double stability, int stabilityTimeSeconds) : this(stability, stability, stabilityTimeSeconds)
        {

        }
    }
}
