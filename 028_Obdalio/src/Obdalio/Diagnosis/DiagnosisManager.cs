/*
 * Runs registered checks on one background thread and feeds their results to an ExceptionManager.
 * Register and UnRegister edit a list under a lock and open or close a manual-reset gate. The
 * thread waits on that gate, and on each pass runs every check whose own interval has elapsed. It
 * diffs each result through a per-check DiagnosisRunningInfo and hands the diff to ExceptionMgr.
 * Between passes it sleeps on an auto-reset event for the polling interval; Suspend makes that
 * wait indefinite, and Resume or Stop ends it.
 */
namespace Obdalio.Diagnosis
{
    public class DiagnosisManager : IDisposable
    {
        #region [ 생성자 ]
        /// <summary>
        /// The polling interval is the sleep between scans, so it limits how closely a check's own
        /// interval is kept: at 1000 ms, a check with a 2500 ms interval runs at about t, t+3 s,
        /// t+6 s.
        /// </summary>
        public DiagnosisManager(ExceptionManager exceptionMgr, int threadPollingIntervalMilliseconds)
        {
            _ThreadPollingIntervalMilliseconds = threadPollingIntervalMilliseconds;
            ExceptionMgr = exceptionMgr;
        }
        public DiagnosisManager(ExceptionManager exceptionMgr) : this(exceptionMgr, 1000)
        {
        }
        #endregion ---------------------------------------------------------------------------

        #region [ 속성 ]
        public ExceptionManager ExceptionMgr { get; private set; }
        #endregion -------------------------------------------------------------------------------

        #region [ 필드 ]
        /// <summary>
        /// Holds the polling interval saved by Suspend so that Resume can restore it.
        /// </summary>
        private int _LastThreadPollingIntervalMilliseconds = 0;
        #endregion ------------------------------------------------------------------------------

        #region [ Public 메서드 ]
        public void Start()
        {
            _ExitThreadFlag = false;

            // Stop closes and clears the suspend event, so Start creates a new one after a Stop.
            if (_ThreadSuspendEvent == null)
            {
                _ThreadSuspendEvent = new AutoResetEvent(false);
            }
            _ThreadSuspendEvent.Reset();

            // The thread is created only when none is held, so a repeated Start does not add a
            // second worker.
            if (_DiagnosisMgrThread == null)
            {
                _DiagnosisMgrThread = new Thread(new ThreadStart(OnDiagnosisMgrRunning));
                _DiagnosisMgrThread.IsBackground = true;
                _DiagnosisMgrThread.Start();
            }
        }
        public void Stop()
        {
            // Both events are set so the thread leaves whichever wait it is in and then sees the
            // exit flag.
            _ExitThreadFlag = true;
            _ThreadSuspendEvent?.Set();
            _WaitingEvent.Set();
            if (_DiagnosisMgrThread != null)
            {
                // Waits at most 200 ms for the thread before dropping the reference.
                _DiagnosisMgrThread?.Join(200);
                _DiagnosisMgrThread = null;
            }
            lock (_DiagMgrLocker)
            {
                // Stop opened the gate to wake the thread; it is closed again when nothing is
                // registered, so the thread from a later Start waits for Register.
                if (_DiagnosisableList.Count == 0) _WaitingEvent.Reset();
            }

            _ThreadSuspendEvent?.Close();
            _ThreadSuspendEvent = null;
        }
        public void Suspend()
        {
            // The guard keeps a second Suspend from saving -1: with 1000 ms, Suspend, Suspend,
            // Resume restores 1000.
            if (_ThreadPollingIntervalMilliseconds != -1) _LastThreadPollingIntervalMilliseconds = _ThreadPollingIntervalMilliseconds;
            // -1 makes the wait after each pass have no timeout until Resume or Stop sets the
            // event; a pass already under way still finishes.
            _ThreadPollingIntervalMilliseconds = -1;
            _ThreadSuspendEvent?.Reset();
        }
        public void Resume()
        {
            _ThreadPollingIntervalMilliseconds = _LastThreadPollingIntervalMilliseconds;
            _ThreadSuspendEvent?.Set();
        }
        #endregion ---------------------------------------------------------------------------

        #region [ 멤버 메서드 ]
        private void OnDiagnosisMgrRunning()
        {
            while (!_ExitThreadFlag)
            {
                // Blocks while no check is registered.
                _WaitingEvent.WaitOne();
                if (_ExitThreadFlag) break;
                // A check that throws is skipped and tried again on the next pass. A throw from a
                // listener ends this pass for the remaining checks; the empty catch keeps the
                // thread alive.
                try
                {
                    lock (_DiagMgrLocker)
                    {
                        foreach (var item in _DiagnosisableList)
                        {
                            DiagnosisRunningInfo? info = null;
                            // A check seen for the first time gets a schedule that is due now, so
                            // it runs on the first pass after Register.
                            if (!_RunningInfoDic.TryGetValue(item, out info))
                            {
                                info = new DiagnosisRunningInfo();
                                _RunningInfoDic[item] = info;
                                info.NextExecutingTime = DateTime.Now;
                            }

                            if (info?.NextExecutingTime <= DateTime.Now)
                            {
                                //수행
                                List<XException>? result;
                                try { result = item.Execute(); }
                                catch { continue; }
                                info.UpdateExceptions(result);
                                // OnExceptionChanged listeners run here, on this thread and inside
                                // the lock, so Register and UnRegister calls from other threads
                                // wait for them.
                                ExceptionMgr.Update(info.Existings, info.Increased, info.Disappeared);
                                // The next run is timed from when this run finished, not from the
                                // previous due time.
                                info.NextExecutingTime = DateTime.Now + TimeSpan.FromMilliseconds(item.IntervalMilliseconds);
                            }
                        }
                    }
                }
                catch { }
                // Returns early when Resume or Stop sets the event; being auto-reset, one Set
                // releases one wait.
                _ThreadSuspendEvent?.WaitOne(_ThreadPollingIntervalMilliseconds, false);
            }
        }

        public void Register(IDiagnosisable diagnosisable)
        {
            lock (_DiagMgrLocker)
            {
                // == on the interface compares references, so the same instance is added only
                // once.
                bool isExisting = _DiagnosisableList.Exists(item => item == diagnosisable);
                if (!isExisting) _DiagnosisableList.Add(diagnosisable);
                if (_DiagnosisableList.Count > 0) _WaitingEvent.Set();
            }
        }
        public void UnRegister(IDiagnosisable diagnosisable)
        {
            lock (_DiagMgrLocker)
            {
                _DiagnosisableList.Remove(diagnosisable);
                // Dropping the schedule means that registering the same instance again runs it at
                // once and diffs it against an empty history.
                _RunningInfoDic.Remove(diagnosisable);
                if (_DiagnosisableList.Count == 0) _WaitingEvent.Reset();
            }
        }
        public void UnRegisterAll()
        {
            lock (_DiagMgrLocker)
            {
                _DiagnosisableList.Clear();
                _RunningInfoDic.Clear();
                _WaitingEvent.Reset();
            }
        }
        #endregion -----------------------------------------------------------------------

        #region [ 멤버 필드 ]
        private List<IDiagnosisable> _DiagnosisableList = new List<IDiagnosisable>();
        private object _DiagMgrLocker = new object();
        /// <summary>
        /// Open while at least one check is registered; the worker thread waits on it.
        /// </summary>
        private ManualResetEvent _WaitingEvent = new ManualResetEvent(false);
        /// <summary>
        /// Schedule and last result for each check, created by the worker thread on first sight.
        /// </summary>
        private Dictionary<IDiagnosisable, DiagnosisRunningInfo> _RunningInfoDic = new Dictionary<IDiagnosisable, DiagnosisRunningInfo>();
        private Thread? _DiagnosisMgrThread = null;
        private bool _ExitThreadFlag = false;
        private AutoResetEvent? _ThreadSuspendEvent = null;
        private int _ThreadPollingIntervalMilliseconds = 1000;
        #endregion -----------------

        #region [ IDisposable ]
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Stop();
                    // Closed only after Stop, because Stop still sets this event.
                    _WaitingEvent.Close();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 이 코드를 변경하지 마세요. 'Dispose(bool disposing)' 메서드에 정리 코드를 입력합니다.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion -------------------------
    }

}
