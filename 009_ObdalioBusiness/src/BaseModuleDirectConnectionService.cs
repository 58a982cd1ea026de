/*
 * Runs a worker for a module on a direct port. Start launches a background thread that runs
 * OnRunning, plus a task that waits for the thread to end, disposes the cancellation source and
 * calls Unitialize. Stop only signals cancellation and wakes the interval wait; the actual
 * teardown happens later on that task. Unitialize disconnects the client unless a missing hardware
 * resource was reported, then uninitializes the module and calls the stopped handler.
 */
using System;

namespace Obdalio.Business
{
    /// <summary>
    /// defines service that control device that direct connected to plugin port(RS323/USB)
    /// </summary>
    public class BaseModuleDirectConnectionService : IModuleDirectConnectionService
    {
        public IModule Module { get; protected set; }
        public string PortName { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsHardResourceMissed { get; private set; } = false;
        protected bool IsPolled { get; private set; }

        private Thread? _RunningThread = null;
        protected CancellationTokenSource? _CancellationToken = null;
        protected AutoResetEvent _RunningInervalEvent = new AutoResetEvent(false);
        /// <summary>
        /// interval milliseconds, from the beginning to the next start.
        /// </summary>
        protected int _RunningIntervalMilliseconds = 200;

        public BaseModuleDirectConnectionService(string portName, bool isPolled)
        {
            PortName = portName;
            IsPolled = isPolled;
        }

        private Action<IModuleDirectConnectionService>? _OnServiceStoppedHandler = null;
        private Task? _CleanupTask = null;
        public bool Start(Action<IModuleDirectConnectionService>? onServiceStopped, int intervalMillseconds = -1)
        {
            // After a Stop, lets the previous worker finish its cleanup before starting again.
            var cleanupTask = _CleanupTask;
            // The CurrentId check stops a Start that is called from the stopped handler, which
            // runs inside the cleanup task, from waiting on itself.
            if (!IsRunning && cleanupTask != null && Task.CurrentId != cleanupTask.Id) cleanupTask.Wait();

            _OnServiceStoppedHandler = onServiceStopped;
            // -1 selects the 200 ms default; any other value, including 0, is used as given.
            _RunningIntervalMilliseconds = intervalMillseconds == -1 ? 200 : intervalMillseconds;

            // If the previous thread has not been cleared yet, no new worker starts; only the
            // handler, the interval and the flags are updated.
            if (_RunningThread == null)
            {
                _CancellationToken = new CancellationTokenSource();
                _RunningInervalEvent.Reset();
                _RunningThread = new Thread(OnRunning);
                _RunningThread.IsBackground = true;
                _RunningThread.Start();
                _CleanupTask = Task.Run(() =>
                {
                    _RunningThread.Join();
                    _RunningThread = null;

                    _CancellationToken.Dispose();
                    _CancellationToken = null;
                    Unitialize();
                });
            }

            IsRunning = true;
            IsHardResourceMissed = false;
            return true;
        }

        public bool Stop()
        {
            if (!IsRunning) return true;

            _CancellationToken?.Cancel();
            // Setting the event wakes any wait on the interval event, so cancellation is seen
            // without waiting out the interval.
            _RunningInervalEvent?.Set();
            IsRunning = false;
            return true;
        }

        public bool HardResourceMissed()
        {
            if (!IsRunning) return true;

            IsHardResourceMissed = true;
            return Stop();
        }

        protected virtual void OnRunning()
        {
        }

        protected bool Unitialize()
        {
            // When the hardware was reported missing, the disconnect is skipped and the flag is
            // cleared, so the next run starts with it false.
            if (!IsHardResourceMissed) Module.CommParams.Dispatcher.Client?.Disconnect();
            else IsHardResourceMissed = false;
            Module.UnInitialize();
            _OnServiceStoppedHandler?.Invoke(this);

            return true;
        }
    }
}
