using IXVOTRA.Common.Enum;
using Obdalio.Business.Output;
using Obdalio.Core;

namespace IXVOTRA.BLL.App.Steps.Auto
{
    /// <summary>
    /// Runs an auto-step program on an output (the controller): each point is set as the target and,
    /// once the output is stable there for the dwell time, the next point follows, cycle after cycle
    /// with the cycle pause in between, until the last point of the last cycle (Completed). Pausing
    /// holds the current target; continuing sets it again and restarts its dwell.
    /// </summary>
    public class AutoStepManager
    {
        public static AutoStepManager Instance { get; } = new AutoStepManager();

        readonly object _Locker = new object();
        OutputMethod _OutputMethod;
        int _Run;

        public AutoStepOption Option { get; private set; }
        public AutoStepRunningInfo RunningInfo { get; private set; } = new AutoStepRunningInfo(null);
        public AutoStepRunningState RunningState { get; private set; } = AutoStepRunningState.Unprepared;

        public AutoStepManager SetOption(AutoStepOption option)
        {
            lock (_Locker)
            {
                Option = option;
                RunningInfo = new AutoStepRunningInfo(option);
                if (RunningState == AutoStepRunningState.Unprepared && option != null)
                    RunningState = AutoStepRunningState.Stopped;
            }
            return this;
        }

        public AutoStepManager SetOutput(IOutputable output)
        {
            lock (_Locker)
            {
                if (_OutputMethod?.Output == output)
                    return this;
                _OutputMethod?.Dispose();
                _OutputMethod = new OutputMethod(output);
            }
            return this;
        }

        /// <summary>
        /// Points are worked out for one pressure type; a change of type ends the program.
        /// </summary>
        public void PressureTypeChanged(PressureType pressureType)
        {
            if (Option != null && Option.PType != pressureType)
                Stop();
        }

        public void Start()
        {
            lock (_Locker)
            {
                if (_OutputMethod == null || RunningInfo.StepPointsCount == 0)
                    return;
                RunningState = AutoStepRunningState.Starting;
                RunningInfo.CycleIndex = 0;
                RunningInfo.StepPointsIndex = 0;
                OutputPoint();
            }
        }

        public void Pause()
        {
            lock (_Locker)
            {
                if (RunningState != AutoStepRunningState.Running)
                    return;
                _Run++;
                _OutputMethod?.RefreshOutput();
                RunningState = AutoStepRunningState.Paused;
            }
        }

        public void Continue()
        {
            lock (_Locker)
            {
                if (RunningState == AutoStepRunningState.Paused)
                    OutputPoint();
            }
        }

        public void Stop()
        {
            lock (_Locker)
            {
                _Run++;
                _OutputMethod?.RefreshOutput();
                if (RunningState != AutoStepRunningState.Unprepared)
                    RunningState = AutoStepRunningState.Stopped;
            }
        }

        public void MoveToTheNextPoint() => Move(RunningInfo.MoveToNext);

        public void MoveToThePrevPoint() => Move(RunningInfo.MoveToPrevious);

        void Move(Func<bool> move)
        {
            lock (_Locker)
            {
                if (RunningState != AutoStepRunningState.Running && RunningState != AutoStepRunningState.Paused)
                    return;
                if (move())
                    OutputPoint();
            }
        }

        /// <summary>
        /// Sets the current point as the target; its arrival (stable for the dwell time) moves on.
        /// </summary>
        void OutputPoint()
        {
            int run = ++_Run;
            var point = RunningInfo.StepPoints[RunningInfo.StepPointsIndex];
            RunningState = AutoStepRunningState.Running;
            _OutputMethod.StartOutput(new OutputMethodParam(Option.RangeUnit, point.Value, new OutputOption(0, 0), Math.Max(0, Option.DwellTimeSeconds) * 1000,
                (method, param) => OnPointArrived(run)));
        }

        void OnPointArrived(int run)
        {
            lock (_Locker)
            {
                if (run != _Run || RunningState != AutoStepRunningState.Running)
                    return;
                int cycleIndex = RunningInfo.CycleIndex;
                if (!RunningInfo.MoveToNext())
                {
                    _Run++;
                    RunningState = AutoStepRunningState.Completed;
                    return;
                }
                if (RunningInfo.CycleIndex == cycleIndex || Option.CyclesIntervalTimeSeconds <= 0)
                {
                    OutputPoint();
                    return;
                }
            }
            Task.Delay(Option.CyclesIntervalTimeSeconds * 1000).ContinueWith(_ =>
            {
                lock (_Locker)
                {
                    if (run == _Run && RunningState == AutoStepRunningState.Running)
                        OutputPoint();
                }
            });
        }
    }
}
