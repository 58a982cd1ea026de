/*
 * Tracks the door input as a flag plus two manual-reset events, and runs at most one background
 * task per opening. SetFrontDoorOpened resets the events and starts RunOpened, which counts down
 * the waiting seconds one second at a time and then passes a context holding the closed event to
 * OnFrontDoorOpeningTaskMethod. That callback can call WaitVentToFinished and SetProgress, which
 * share Progress with RunOpened. Initialize must bind a controller before an opening can start a
 * task, and Uninitialize sets both events so a running countdown ends at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.Common.Enum;
using Obdalio.Log;

namespace IXVOTRA.BLL.Controller
{
    /// <summary>
    /// Front door (intake door) handling: when the debounced door input opens and door checking is on, the
    /// user gets FrontDoor_OpenWaitingTimeSeconds to react (or breaks the wait), then the controller's
    /// door-open task runs (vent or exhaust); closing the door ends it.
    /// </summary>
    public class FrontDoorManager
    {
        public static FrontDoorManager Instance { get; } = new FrontDoorManager();

        /// <summary>
        /// Starts signalled, so the door counts as closed before any opening; being manual-reset,
        /// it stays signalled for every waiter until the next opening resets it.
        /// </summary>
        readonly ManualResetEvent _ClosedEvent = new ManualResetEvent(true);
        /// <summary>
        /// Reset at each opening, so a break left over from an earlier opening cannot skip the next
        /// countdown.
        /// </summary>
        readonly ManualResetEvent _BreakEvent = new ManualResetEvent(false);
        BaseController _Controller;
        /// <summary>
        /// A new opening is ignored while this task has not completed.
        /// </summary>
        Task _Task;

        public Action<FrontDoorRunningContext> OnFrontDoorOpeningTaskMethod { get; set; }
        public bool IsFrontDoorOpened { get; private set; }
        public int OpenWaitingSeconds { get; private set; }
        public FrontDoorExecuteStage ExecuteStage { get; private set; } = FrontDoorExecuteStage.None;
        public int Progress { get; private set; }

        public void Initialize(BaseController controller)
        {
            _Controller = controller;
            ExecuteStage = FrontDoorExecuteStage.None;
        }

        public void Uninitialize()
        {
            _Controller = null;
            _BreakEvent.Set();
            _ClosedEvent.Set();
        }

        /// <summary>Ends the opened-door waiting at once, so the door-open task starts.</summary>
        public void BreakOpenedWaiting() => _BreakEvent.Set();

        /// <summary>The debounced door input, from the board.</summary>
        public void SetFrontDoorOpened(bool isOpened)
        {
            // A repeated level is ignored, so the board may report the input on every poll and
            // only changes act.
            if (IsFrontDoorOpened == isOpened) return;
            IsFrontDoorOpened = isOpened;
            if (!isOpened)
            {
                // Setting this ends the countdown in RunOpened and any WaitVentToFinished that
                // waits on ClosedEvents.
                _ClosedEvent.Set();
                if (ExecuteStage != FrontDoorExecuteStage.None)
                    ExecuteStage = FrontDoorExecuteStage.CloseFinished;
                return;
            }
            // A local copy, so a concurrent Uninitialize clearing the field does not affect this
            // call or the task it starts.
            var controller = _Controller;
            if (controller == null || !controller.Feature.FrontDoor_CheckEnable || (_Task != null && !_Task.IsCompleted))
                return;
            // Both events are reset before the task starts, because the task waits on them
            // straight away.
            _ClosedEvent.Reset();
            _BreakEvent.Reset();
            _Task = Task.Run(() => RunOpened(controller));
        }

        void RunOpened(BaseController controller)
        {
            try
            {
                Progress = 0;
                ExecuteStage = FrontDoorExecuteStage.OpenWaiting;
                // With 30 seconds the loop waits at most 30 times for 1000 ms; each timeout counts
                // one second down, closing returns without running the callback, and a break
                // leaves the loop early.
                for (OpenWaitingSeconds = controller.Feature.FrontDoor_OpenWaitingTimeSeconds; OpenWaitingSeconds > 0; OpenWaitingSeconds--)
                {
                    int which = WaitHandle.WaitAny(new WaitHandle[] { _ClosedEvent, _BreakEvent }, 1000);
                    if (which == 0) return;
                    if (which == 1) break;
                }
                OpenWaitingSeconds = 0;
                ExecuteStage = FrontDoorExecuteStage.OpenVenting;
                OnFrontDoorOpeningTaskMethod?.Invoke(new FrontDoorRunningContext(this, new WaitHandle[] { _ClosedEvent }));
                // If the door closed while the callback ran, SetFrontDoorOpened has already set
                // CloseFinished, which is left as it is.
                if (IsFrontDoorOpened)
                {
                    Progress = 100;
                    ExecuteStage = FrontDoorExecuteStage.OpenFinished;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the callback are logged, not rethrown, so the task still
                // completes and the next opening can start one.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Waits until the board has vented (venting stable, or no longer venting or exhausting), moving the
        /// progress toward progressTo; false on timeout or when a closed event fires.
        /// </summary>
        public bool WaitVentToFinished(int timeoutMilliseconds, int progressTo, WaitHandle[] closedEvents, int pollMilliseconds)
        {
            var board = _Controller?.Board;
            if (board == null) return false;
            int startProgress = Progress;
            long begin = Environment.TickCount64;
            while (true)
            {
                // Polls the closed events, and this wait is also the pause between polls.
                if (WaitHandle.WaitAny(closedEvents, pollMilliseconds) != WaitHandle.WaitTimeout)
                    return false;
                long elapsed = Environment.TickCount64 - begin;
                var status = board.Status;
                // A status that is neither venting nor exhausting counts only after one second,
                // which gives the board time to enter venting.
                if (board.IsVentingStabled || (status != ControllerRunningStatus.Vent && status != ControllerRunningStatus.Exhaust && elapsed > 1000))
                {
                    Progress = progressTo;
                    return true;
                }
                if (elapsed > timeoutMilliseconds)
                    return false;
                // Linear in elapsed time: from 20 toward 80 with a 10000 ms timeout, 5000 ms
                // elapsed gives 20 + 60 * 5000 / 10000 = 50.
                Progress = (int)(startProgress + (progressTo - startProgress) * elapsed / timeoutMilliseconds);
            }
        }

        public class FrontDoorRunningContext
        {
            public FrontDoorManager Manager { get; }
            public WaitHandle[] ClosedEvents { get; }

            public FrontDoorRunningContext(FrontDoorManager manager, WaitHandle[] closedEvents)
            {
                Manager = manager;
                ClosedEvents = closedEvents;
            }

            /// <summary>
            /// Lets the callback move Progress, whose setter is private.
            /// </summary>
            public void SetProgress(int progress) => Manager.Progress = progress;
        }
    }
}
