using System;
using System.Threading;

namespace Obdalio.OS
{
    /// <summary>
    /// Lets one program ask another to exit by name: the watched program waits on a named event,
    /// and NotifyAppExit sets it.
    /// </summary>
    public class ApplicationExitWatcher
    {
        readonly EventWaitHandle _ExitEvent;

        public string AppName { get; }

        public ApplicationExitWatcher(string appName)
        {
            AppName = appName;
            _ExitEvent = OpenEvent(appName);
        }

        /// <summary>
        /// Waits on a background thread and calls onExit once, when the event is set.
        /// </summary>
        public void Start(Action onExit)
        {
            var thread = new Thread(() =>
            {
                _ExitEvent.WaitOne();
                onExit?.Invoke();
            });
            thread.IsBackground = true;
            thread.Name = "ApplicationExitWatcher:" + AppName;
            thread.Start();
        }

        public static void NotifyAppExit(string appName)
        {
            using (var handle = OpenEvent(appName))
                handle.Set();
        }

        static EventWaitHandle OpenEvent(string appName) => new EventWaitHandle(false, EventResetMode.ManualReset, "EVENT_" + appName + "_EXIT");
    }
}
